/*
 * Implements ICommand through delegates assigned as properties, typed by TParam. CanExecute and
 * Execute both turn the untyped WPF parameter into TParam through AdaptParameter before calling
 * CanExecuteFunction or ExecuteAction. Every CanExecuteChanged raise goes through
 * InvalidateCanExecute and the overridable OnCanExecuteChanged.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace SurfaceARDrone.TabletteClient.Core
{
    public class CommandViewModel<TParam> : ICommand
    {
        #region Properties

        public Func<object, TParam> AdaptParameterFunction { get; set; }
        public bool AutoInvalidateCanExecute { get; set; }
        public Func<TParam, bool> CanExecuteFunction { get; set; }
        public Action<TParam> ExecuteAction { get; set; }
        public bool InvalidateCanExecuteOnNullParameter { get; set; }

        #endregion

        #region ICommand

        public bool CanExecute(object p_oParameter)
        {
            // With the flag set, a null parameter disables the command and queues a re-query on
            // the current dispatcher, so bound controls ask again once a real parameter may be
            // present.
            if (p_oParameter == null &&
                InvalidateCanExecuteOnNullParameter)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.InvalidateCanExecute()));
                return false;
            }
            else if (this.CanExecuteFunction != null)
            {
                return this.CanExecuteFunction(this.AdaptParameter(p_oParameter));
            }
            // Without a CanExecuteFunction the command is enabled for any non-null parameter.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object p_oParameter)
        {
            if (this.ExecuteAction != null)
            {
                this.ExecuteAction(this.AdaptParameter(p_oParameter));
                // Re-query happens only after ExecuteAction returns; with no ExecuteAction nothing
                // runs and nothing is invalidated.
                if (this.AutoInvalidateCanExecute)
                {
                    this.InvalidateCanExecute();
                }
            }
        }

        #endregion

        #region Methods

        public void InvalidateCanExecute()
        {
            this.OnCanExecuteChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Tries the custom function, then a direct cast, then Convert.ChangeType; for example,
        /// with TParam int a string "5" becomes 5.
        /// </summary>
        protected virtual TParam AdaptParameter(object p_oParameter)
        {
            if (this.AdaptParameterFunction != null)
            {
                return this.AdaptParameterFunction(p_oParameter);
            }
            else if (p_oParameter is TParam)
            {
                return (TParam)p_oParameter;
            }
            return (TParam)Convert.ChangeType(p_oParameter, typeof(TParam));
        }

        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, e);
            }
        }

        #endregion
    }
}
