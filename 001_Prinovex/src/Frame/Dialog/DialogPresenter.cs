/*
 * Declares what a dialog presenter offers: two callbacks, two ways to show, a type query and
 * destroy.
 */
using System;

namespace Prinovex.Frame.Dialog
{
    public interface DialogPresenter
    {
        Action<object> ContinueFunc { get; set; }

        Action FinishFunc { get; set; }

        void show();

        void showAndWait();

        DialogType getType();

        void destroy();
    }
}
