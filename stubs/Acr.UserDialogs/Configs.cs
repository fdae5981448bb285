// Stand-in for Acr.UserDialogs (not served here): the dialog configurations and results, with the
// properties the app sets and reads, and usable defaults (OK / Cancel buttons).
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        /// <summary>Null means the platform's toast colours.</summary>
        public Color? MessageTextColor { get; set; }
        public Color? BackgroundColor { get; set; }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        /// <summary>Android dialog theme resource; null means the default theme.</summary>
        public int? AndroidStyleId { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public string Placeholder { get; set; }
        /// <summary>The text the entry starts with.</summary>
        public string Text { get; set; }
    }

    public enum iOSPickerStyle
    {
        Compact,
        Wheels
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        /// <summary>The date shown first; null means today.</summary>
        public DateTime? SelectedDate { get; set; }
        public iOSPickerStyle iOSPickerStyle { get; set; }
    }

    public class TimePromptConfig
    {
        public string Title { get; set; }
        /// <summary>The time shown first; null means now.</summary>
        public TimeSpan? SelectedTime { get; set; }
        public iOSPickerStyle iOSPickerStyle { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public TimeSpan Value { get; }
    }
}
