namespace Cps.Scripting
{
    using System;

    /// <summary>
    /// The version a script asks for with GetVersionInfo (written from IVersionInfoAutomation; no
    /// file held it): the program's version, as the scripting console's banner shows it.
    /// </summary>
    class VersionInfoAutomation : IVersionInfoAutomation
    {
        public string Version => Phx.Version.VERSION;

        string IAutomationBase.Help()
        {
            return Automation.HelpByRefelection<IVersionInfoAutomation>();
        }

        public override string ToString()
        {
            if (Automation.IsLog) Console.WriteLine("IVersionInfoAutomation.ToString()");
            return this.Version;
        }
    }
}
