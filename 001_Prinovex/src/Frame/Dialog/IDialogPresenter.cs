/*
 * Contract for dialog presenters: continue and finish callbacks, plain and waiting display, a type
 * query, and teardown.
 */
using System;
using System.Windows;

namespace Prinovex.Frame.Dialog {
    public interface IDialogPresenter {
        System.Action<object> ContinueFunc { get; set; }
        System.Action FinishFunc { get; set; }
        void show();
        void showAndWait();
        DialogType getType();
        void destroy();
    }
}
