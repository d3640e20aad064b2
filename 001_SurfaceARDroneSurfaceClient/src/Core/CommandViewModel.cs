/*
 * Generic ICommand whose check and action are plugged in as delegates; CanExecute and Execute both
 * turn the raw binding parameter into TParam through AdaptParameter, and Execute can raise
 * CanExecuteChanged afterwards so bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace SurfaceARDrone.SurfaceClient.Core
{
    public class CommandViewModel<TParam> : ICommand
    {
        public Func<TParam, bool> CanExecuteFunction { get; set; }

        public Action<TParam> ExecuteAction { get; set; }

        public Func<object, TParam> AdaptParameterFunction { get; set; }
        public bool AutoInvalidateCanExecute { get; set; }

        public bool InvalidateCanExecuteOnNullParameter { get; set; }

        public CommandViewModel()
        {
        }

        public bool CanExecute(object p_oParameter)
        {
            if (p_oParameter == null && InvalidateCanExecuteOnNullParameter)
            {
                // A null parameter reports false now and queues a CanExecuteChanged on the current
                // thread's dispatcher, so the command is queried again once the binding supplies a
                // value.
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => InvalidateCanExecute()));

                return false;
            }

            if (CanExecuteFunction != null)
            {
                return CanExecuteFunction(AdaptParameter(p_oParameter));
            }

            // With no predicate set, the command is always enabled.
            return true;
        }

        public void Execute(object p_oParameter)
        {
            if (ExecuteAction != null)
            {
                ExecuteAction(AdaptParameter(p_oParameter));

                if (AutoInvalidateCanExecute)
                {
                    InvalidateCanExecute();
                }
            }
        }

        public void InvalidateCanExecute()
        {
            OnCanExecuteChanged(EventArgs.Empty);
        }

        protected virtual TParam AdaptParameter(object p_oParameter)
        {
            // Conversion order is the custom delegate first, then a direct cast, then
            // Convert.ChangeType; for example, the string "5" becomes 5 when TParam is int.
            if (AdaptParameterFunction != null)
            {
                return AdaptParameterFunction(p_oParameter);
            }

            if (p_oParameter is TParam)
            {
                return (TParam)p_oParameter;
            }

            return (TParam)Convert.ChangeType(p_oParameter, typeof(TParam));
        }

        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, e);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
