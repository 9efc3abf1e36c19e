using System;
using DotNetCommon;
using DotNetCommon.Interfaces;

namespace DTClient
{
    /// <summary>
    /// The program's entry point: the shared application base creates the application through this
    /// factory and runs it.
    /// </summary>
    public class Program : IMainAppFactory
    {
        [STAThread]
        public static int Main()
        {
            return BaseApp.Run(new Program());
        }

        public BaseApp CreateMainApp()
        {
            return new App();
        }
    }
}
