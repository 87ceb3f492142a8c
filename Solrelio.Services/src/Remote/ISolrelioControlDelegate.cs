/*
 * Receives the request URIs that the control service has parsed from incoming calls.
 */
namespace Solrelio.Services.Remote
{
    using System;

    public interface ISolrelioControlDelegate
    {
        void HandleSolrelioControlProcessRequestUri(Uri requestUri);
    }
}
