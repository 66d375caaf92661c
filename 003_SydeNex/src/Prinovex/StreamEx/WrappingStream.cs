/*
 * Wraps another stream and forwards every read, write, seek and async call to it unchanged. It
 * adds only a check that throws ObjectDisposedException once the wrapper is disposed. Disposing
 * the wrapper drops its reference to the inner stream without closing it, so whoever opened the
 * inner stream must still dispose it, as ImageControlEx does with nested using blocks. After that,
 * an object still holding the wrapper no longer keeps the inner stream reachable.
 */
using System;
using System.IO;

namespace Prinovex.StreamEx
{
    public class WrappingStream : Stream
    {
        /// <summary>
        /// Set once in the constructor and cleared in Dispose; null is the disposed state that
        /// ThrowIfDisposed tests.
        /// </summary>
        private Stream _stream_base;

        public WrappingStream(Stream stream_base)
        {
            if(stream_base == null) {
                throw new ArgumentNullException("stream_base");
            }
            _stream_base = stream_base;
        }

        #region BaseClasses

        /// <summary>
        /// The Can* properties report false after disposal instead of throwing, as Stream callers
        /// expect of a closed stream.
        /// </summary>
        public override bool CanRead {
            get { return _stream_base != null && _stream_base.CanRead; }
        }

        public override bool CanSeek {
            get { return _stream_base != null && _stream_base.CanSeek; }
        }

        public override bool CanWrite {
            get { return _stream_base != null && _stream_base.CanWrite; }
        }

        /// <summary>
        /// Length, Position and the method overrides check disposal first, then defer to the inner
        /// stream. That stream raises its own exceptions, such as NotSupportedException from one
        /// that can't seek.
        /// </summary>
        public override long Length {
            get {
                ThrowIfDisposed();
                return _stream_base.Length;
            }
        }

        public override long Position { 
            get {
                ThrowIfDisposed();
                return _stream_base.Position;
            } set {
                ThrowIfDisposed();
                _stream_base.Position = value;
            }
        }

        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            ThrowIfDisposed();
            return _stream_base.BeginRead(buffer, offset, count, callback, state);
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            ThrowIfDisposed();
            return _stream_base.BeginWrite(buffer, offset, count, callback, state);
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            return _stream_base.EndRead(asyncResult);
        }
            
        public override void EndWrite(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            _stream_base.EndWrite(asyncResult);
        }

        public override void Flush()
        {
            ThrowIfDisposed();
            _stream_base.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();
            return _stream_base.Read(buffer, offset, count);
        }

        public override int ReadByte()
        {
            ThrowIfDisposed();
            return _stream_base.ReadByte();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            ThrowIfDisposed();
            return _stream_base.Seek(offset, origin);
        }
            
        public override void SetLength(long value)
        {
            ThrowIfDisposed();
            _stream_base.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();
            _stream_base.Write(buffer, offset, count);
        }
            
        public override void WriteByte(byte value)
        {
            ThrowIfDisposed();
            _stream_base.WriteByte(value);
        }

        #endregion BaseClasses

        #region WrappingBaseClasses

        /// <summary>
        /// Lets subclasses reach the inner stream; it is null after disposal.
        /// </summary>
        protected Stream WrappedStream {
            get {
                return _stream_base;
            }
        }

        /// <summary>
        /// Only the disposing path clears the field; base.Dispose runs either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing) {
                _stream_base = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses the runtime type name, so a subclass reports its own name in the exception.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if(_stream_base == null) {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        #endregion WrappingBaseClasses
    }
}
