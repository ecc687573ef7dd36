// Stand-in for the tray panel, the program that starts the configuration flow, which can't be had
// here. The installer's wizard sets its named event after an install; this program creates that
// event, waits until it is set, says so and ends.
using System;
using System.Threading;

namespace TrayPanel
{
    public static class Program
    {
        /// <summary>
        /// The name of the event that the wizard opens (AppOrchestrator's OpenTrayPanelGuid).
        /// </summary>
        private static readonly string OpenTrayPanelEventName = new Guid("DE0B5195-D2EA-41AC-9CD8-BE3067676611").ToString();

        public static int Main()
        {
            using (var openTrayPanel = new EventWaitHandle(false, EventResetMode.AutoReset, OpenTrayPanelEventName))
            {
                Console.WriteLine("Waiting for the installer to ask for the configuration flow...");
                openTrayPanel.WaitOne();
                Console.WriteLine("The installer asked for the configuration flow to start.");
            }

            return 0;
        }
    }
}
