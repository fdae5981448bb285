/*
 * Adds a no-op extension so a task can be explicitly discarded without awaiting; the task is
 * neither awaited nor observed here.
 */
using System.Threading.Tasks;

using MvvmCross;

namespace PelnoRio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class TaskExtensions
    {
        public static void DiscardTask(this Task ignored)
        {
        }
    }
}
