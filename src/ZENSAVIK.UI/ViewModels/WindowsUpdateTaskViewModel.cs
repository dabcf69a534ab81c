/*
 * Windows Update task view model that exposes the model's Allowed flag and skips Owner validation
 * whenever the current platform behavior refuses to schedule Windows Update.
 */
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.UI.ViewModels.Behaviors;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class WindowsUpdateTaskViewModel : PcHealthCenterTaskViewModel
    {
        public bool NotAllowed
        {
            get { return !Allowed; }
        }

        public bool Allowed
        {
            // The constructor accepts only a WindowsUpdatePcHealthCenterTask, so this cast matches
            // the model it was built with.
            get { return (Model as WindowsUpdatePcHealthCenterTask).Allowed; }
        }

        public WindowsUpdateTaskViewModel(WindowsUpdatePcHealthCenterTask model) : base(model)
        {
        }

        protected override void Validate()
        {
            var behavior = IoC.Get<WindowsSpecificBehavior>();
            // When scheduling is refused, Validate leaves Errors as it is, so Owner never reports
            // errors for this task.
            if (behavior.CanScheduleTask(PcHealthSchedulerType.WindowsUpdate))
            {
                base.Validate();
            }
        }
    }
}
