namespace Dalrivex.DesignEditor.Code.Configuration.Environment
{
    public class Environment : IEnvironment
    {
        public bool DebugBuild {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }
    }
}
