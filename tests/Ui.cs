using System.Diagnostics;
using System.Reflection;

/// <summary>Drives Windows Forms from a test: pumps messages and answers message boxes.</summary>
public sealed class Ui : IDisposable
{
    private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };

    /// <summary>Every message box shown from now on is answered with the given result; its text is kept.</summary>
    private Ui(DialogResult answer)
    {
        // async void handlers resume on this thread, as they do on the program's UI thread.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        _timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(box));
                box.DialogResult = answer;
            }
            // An open or save dialog: note the file name it offers, then choose FileToChoose.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "DialogForm" && FileToChoose != null).ToList())
            {
                var name = dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                OfferedFile = name.Text;
                name.Text = FileToChoose;
                FileToChoose = null;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            }
        };
        _timer.Start();
    }

    public List<string> Messages { get; } = new List<string>();

    public string FileToChoose { get; set; }

    public string OfferedFile { get; private set; }

    // Mono's Windows Forms posts every continuation to the thread that first made a
    // synchronization context, so all the tests' forms live on this one thread.
    private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = StartUiThread();

    private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
    {
        var work = new System.Collections.Concurrent.BlockingCollection<Action>();
        var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    /// <summary>Runs a test's UI steps on the UI thread, with message boxes answered.</summary>
    public static void Run(Action<Ui> test, DialogResult answer = DialogResult.Yes)
    {
        Exception failure = null;
        using (var done = new ManualResetEventSlim())
        {
            Work.Add(() =>
            {
                try
                {
                    using (var ui = new Ui(answer)) test(ui);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                done.Set();
            });
            done.Wait();
        }
        if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
    }

    public static void PumpUntil(Func<bool> done, int seconds = 30)
    {
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(seconds)) throw new TimeoutException("condition not met in time");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    public void WaitForMessage(string text, int seconds = 30) => PumpUntil(() => Messages.Any(m => m.Contains(text)), seconds);

    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(target, args);

    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(target);

    public void Dispose()
    {
        _timer.Dispose();
    }
}
