/*
 * Gates update runs on an integer state. Updates are allowed only while the state is positive, and
 * a retry request sets the state to 1 before raising RetryRunUpdates.
 */
using System;
using SymfoniaUpdateClient.Interfaces;

namespace Sage.PL.FK.Application
{
    public class FKUpdateController : IApplicationUpdateController
    {
        /// <summary>
        /// Starts at 0, so CanRunUpdates returns false until SetState or FireRetryRunUpdates makes
        /// it positive.
        /// </summary>
        private int _state;

        public event EventHandler RetryRunUpdates;

        public bool CanRunUpdates()
        {
            if (_state > 0)
                return true;

            return false;
        }

        public void FireRetryRunUpdates()
        {
            SetState(1);
            // The state is set first, so handlers that call CanRunUpdates see true; with no
            // subscribers nothing is raised.
            RetryRunUpdates?.Invoke(this, EventArgs.Empty);
        }

        public void SetState(int value)
        {
            _state = value;
        }
    }
}
