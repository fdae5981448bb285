/*
 * Extends Acr.UserDialogs' IUserDialogs with confirm dialogs driven by ExtendedConfirmConfig, one
 * returning an IDisposable handle and one awaiting a string result with optional cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using PelnoRio.Core.Models.Dialogs;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IExtendedUserDialogs : IUserDialogs
    {
        IDisposable Confirm(ExtendedConfirmConfig config);
        Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = default);
    }
}
