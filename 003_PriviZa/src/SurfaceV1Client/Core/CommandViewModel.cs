/*
 * Implements a WPF command whose behaviour comes from delegates set as properties. CanExecute and
 * Execute both turn the bound parameter into a TParam through AdaptParameter before calling
 * CanExecuteFunction or ExecuteAction. InvalidateCanExecute raises CanExecuteChanged so that bound
 * controls query CanExecute again.
 */
#region usings

using System;
using System.Windows;
using System.Windows.Input;

#endregion

namespace PriviZa.SurfaceV1Client.Core
{
    public class CommandViewModel<TParam> : ICommand
    {
        #region ICommand Members

        public event EventHandler CanExecuteChanged;


        public bool CanExecute(object p_oParameter)
        {
            // This check runs before CanExecuteFunction, so while the flag is set that function
            // never receives a null. The re-raise is queued rather than immediate, so controls
            // query again only after the current call returns.
            if (p_oParameter == null && InvalidateCanExecuteOnNullParameter)
            {
                // invalidate the command execution if the data context becomes null            
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => InvalidateCanExecute()));
                return false;
            }

            if (CanExecuteFunction == null)
            {
                return true;
            }
            
            return CanExecuteFunction(AdaptParameter(p_oParameter));
        }

        public void Execute(object p_oParameter)
        {
            if (ExecuteAction != null)
            {
                ExecuteAction(AdaptParameter(p_oParameter));

                // Invalidation happens only after the action returns without throwing, and never
                // when ExecuteAction is unset.
                if (AutoInvalidateCanExecute)
                {
                    InvalidateCanExecute();
                }
            }
        }

        #endregion

        public Func<object, TParam> AdaptParameterFunction { get; set; }

        /// <summary>
        /// Forces execution of the CanExecuteChanged event to reevaluate the controls that the command is attached to
        /// </summary>
        public bool AutoInvalidateCanExecute { get; set; }

        public Func<TParam, bool> CanExecuteFunction { get; set; }

        public Action<TParam> ExecuteAction { get; set; }

        /// <summary>
        /// Forces CanExecute to raise CanExecuteChanged on the current dispatcher with a NULL parameter (i.e. invalidated)
        /// </summary>
        public bool InvalidateCanExecuteOnNullParameter { get; set; }

        public void InvalidateCanExecute()
        {
            OnCanExecuteChanged(EventArgs.Empty);
        }

        protected virtual TParam AdaptParameter(object p_oParameter)
        {
            if (AdaptParameterFunction != null)
            {
                return AdaptParameterFunction(p_oParameter);
            }

            // A null parameter fails this test and goes to Convert.ChangeType, which returns null
            // for reference types and throws for value types. A string "42" with TParam int
            // becomes 42.
            if (p_oParameter is TParam)
            {
                return (TParam) p_oParameter;
            }
            
            return (TParam) Convert.ChangeType(p_oParameter, typeof (TParam));
        }

        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, e);
            }
        }
    }
}
