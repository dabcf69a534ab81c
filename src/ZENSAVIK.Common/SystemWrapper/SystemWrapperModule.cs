using Ninject.Modules;

namespace ZENSAVIK.Common.SystemWrapper
{
    /// <summary>
    /// Binds the suite's seams to Windows.
    /// </summary>
    public sealed class SystemWrapperModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ITaskSchedulerWrapper>().To<TaskSchedulerWrapper>().InSingletonScope();
        }
    }
}
