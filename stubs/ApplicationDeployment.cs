// Plain stand-in for ClickOnce's ApplicationDeployment, which Mono's System.Deployment lacks: the
// program is never network deployed here.
using System;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("Application is not network deployed."); }
        }

        public Version CurrentVersion { get; private set; }
    }
}
