using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Runs a test body as `RakutenPayExample.exe config|auto` runs the dialogs: in an AppDomain whose
    /// entry assembly is the example program (LocalConfig.ConfigSave and AutoSetting take their folder
    /// from it; the xunit host has none), with the tests' App.config. xunit's assert exceptions do not
    /// cross domains, so the body hands back what it saw with Put and the test asserts on that.
    /// </summary>
    public static class ExampleDomain
    {
        static AppDomain domain;

        public static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        /// <param name="body">a static method, run in the example's domain</param>
        /// <param name="input">values the body reads from In</param>
        /// <returns>what the body Put</returns>
        public static Dictionary<string, object> Run(CrossAppDomainDelegate body, params object[] input)
        {
            if (domain == null)
            {
                domain = AppDomain.CreateDomain("RakutenPayExample", null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile });
                // With no job the example prints its usage and returns; its assembly stays the domain's entry assembly.
                domain.ExecuteAssembly(Path.Combine(Bin, "RakutenPayExample.exe"));
            }
            domain.SetData("in", input);
            domain.SetData("out", new Dictionary<string, object>());
            domain.DoCallBack(body);
            return (Dictionary<string, object>)domain.GetData("out");
        }

        public static object[] In => (object[])AppDomain.CurrentDomain.GetData("in");

        public static void Put(string key, object value) => ((Dictionary<string, object>)AppDomain.CurrentDomain.GetData("out"))[key] = value;

        public static T Find<T>(Control form, string name) where T : Control => (T)All(form).Single(c => c.Name == name);

        static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    /// <summary>
    /// The user at the screen, in the example's domain: notes the title of each modal window the
    /// dialogs open (message boxes, the folder browser) and answers it with its default button, as
    /// Return would, after an optional step of its own.
    /// </summary>
    public sealed class ScreenUser : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 100 };
        readonly HashSet<Form> answered = new HashSet<Form>();
        public readonly List<string> Titles = new List<string>();
        public Action<Form> Before = form => { };

        public ScreenUser()
        {
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.AcceptButton is Button && answered.Add(f)).ToList())
                {
                    Titles.Add(form.Text);
                    Before(form);
                    ((Button)form.AcceptButton).PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }
}
