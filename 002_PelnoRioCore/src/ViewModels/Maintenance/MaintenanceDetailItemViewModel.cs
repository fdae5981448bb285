/*
 * Derives from MachineDetailItemViewModel without adding or overriding any members.
 */
using PelnoRio.Core.ViewModels.Machines;

namespace PelnoRio.Core.ViewModels.Maintenance
{
    public class MaintenanceDetailItemViewModel: MachineDetailItemViewModel
    {
    }
}
