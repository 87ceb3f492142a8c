/*
 * Carries a failed call's exception to error handlers, which may replace it or set Handled to
 * suppress it. ApiError re-parses an ApiException body on each read.
 */
using System;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Support;
using Refit;

namespace Solrelio.API
{
    public class ApiCallErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public bool Handled { get; set; }

        public ErrorDataObject ApiError => (Exception as ApiException)?.GetContentAsError();

        public ApiCallErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
