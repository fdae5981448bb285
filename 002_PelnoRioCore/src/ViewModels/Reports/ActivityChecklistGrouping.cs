/*
 * Binds a string group key to a sequence of checklist item view models, so checklist screens can
 * show the items in titled sections.
 */
using MvvmCross;
using PelnoRio.Core.Models;
using System.Collections.Generic;

namespace PelnoRio.Core.ViewModels.Reports
{
    [Preserve(AllMembers = true)]
    public class ActivityChecklistGrouping : Grouping<string, ActivityChecklistItemViewModel>
    {
        public ActivityChecklistGrouping(string key, IEnumerable<ActivityChecklistItemViewModel> items) : base(key, items)
        {
        }  
    }
}
