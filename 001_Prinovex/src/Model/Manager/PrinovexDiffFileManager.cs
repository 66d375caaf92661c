/*
 * Declares an empty event-args type and a class that only its own members can construct. Its two
 * events have empty add and remove accessors, so subscriptions are discarded and no handler is
 * called through them.
 */
using Prinovex.Model.Provider;
using System;
using System.IO.Compression;
using System.Windows;

namespace Prinovex.Model.Manager
{
    public class CreatedImageEventArgs : EventArgs
    {
    }

    public sealed class PrinovexDiffFileManager
    {
        public event CreatedImageEventHandler OnCreatedImage
        {
            add { }
            remove { }
        }

        public event CreatedImageEventHandler OnCreatedThumbnail
        {
            add { }
            remove { }
        }

        private PrinovexDiffFileManager() { }
    }
}
