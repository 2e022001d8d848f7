using System;
using System.Security.Principal;

namespace HumanJapanese.engine
{
    public static class MachineSidHelper
    {
        /// <summary>
        /// This machine's security identifier, looked up by the computer's own name. Throws where
        /// the system cannot map that name.
        /// </summary>
        public static string MachineSid
        {
            get
            {
                NTAccount machine = new NTAccount(Environment.MachineName);
                return machine.Translate(typeof(SecurityIdentifier)).Value;
            }
        }
    }
}
