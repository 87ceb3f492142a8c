/*
 * Contract for objects exposing an active flag with a change notification.
 */
using System;

namespace Belvodex.MVVM.Core
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }
        event EventHandler IsActiveChanged;
    }
}
