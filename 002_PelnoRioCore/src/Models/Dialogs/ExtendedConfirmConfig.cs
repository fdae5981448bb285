/*
 * Extends the Acr.UserDialogs confirm settings with a neutral button text and a callback taking a
 * string.
 */
using Acr.UserDialogs;
using System;

namespace PelnoRio.Core.Models.Dialogs
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class ExtendedConfirmConfig : ConfirmConfig
    {
        public string NeutralButtonText { get; set; }

        public Action<string> OnExtendedAction { get; set; }
    }
}
