using System.Collections.Generic;

namespace SYVILIO.Console
{
    /// <summary>
    /// A developer console command, run when a typed line starts with its name.
    /// </summary>
    public interface IDevCmd
    {
        string name { get; }
        void Execute(List<string> args);
    }
}
