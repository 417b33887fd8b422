using System.Data;
using System.Text;
using DevOpt;

namespace AppUi;

public class App : Application
{
    public App()
    {
        // Output names travel as GB2312 (AmFunBuild.OutModeSet, AmAnalFun.AnalOutMode).
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        // The product and text tables ship with the app and are read before MainPage's first layout.
        AppCommon.DeviceDt = ReadTable("DeviceDt.xml");
        CSysMess.TextDt = ReadTable("TextDt.xml");
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        return new Window(new AppShell());
    }

    private static DataTable ReadTable(string name)
    {
        var ds = new DataSet();
        ds.ReadXml(typeof(App).Assembly.GetManifestResourceStream("AppUi.Resources.Data." + name));
        return ds.Tables[0];
    }
}
