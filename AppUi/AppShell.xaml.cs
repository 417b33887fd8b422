/*
 * Registers each listed page type with Shell routing under its class name, so code elsewhere can
 * navigate to those pages by route string rather than through the shell's visual hierarchy.
 */
namespace AppUi;

public partial class AppShell : Shell {
    public AppShell() {
        // Loads the XAML-defined shell content before the routes are added.
        this.InitializeComponent();

        // nameof yields the bare class name, so the route string "Pg001" maps to Views.Pg001.
        Routing.RegisterRoute(nameof(Views.Pg001), typeof(Views.Pg001));
        Routing.RegisterRoute(nameof(Views.Pg002), typeof(Views.Pg002));
        Routing.RegisterRoute(nameof(Views.Pg003), typeof(Views.Pg003));
        Routing.RegisterRoute(nameof(Views.Pg004), typeof(Views.Pg004));
        Routing.RegisterRoute(nameof(Views.Pg005), typeof(Views.Pg005));
        Routing.RegisterRoute(nameof(Views.Pg006), typeof(Views.Pg006));
        Routing.RegisterRoute(nameof(Views.Pg007), typeof(Views.Pg007));
        Routing.RegisterRoute(nameof(Views.Pg008), typeof(Views.Pg008));
        Routing.RegisterRoute(nameof(Views.Pg009), typeof(Views.Pg009));
        Routing.RegisterRoute(nameof(Views.PgBle), typeof(Views.PgBle));
        Routing.RegisterRoute(nameof(Views.PopDevList), typeof(Views.PopDevList));
        Routing.RegisterRoute(nameof(Views.PgPwSet), typeof(Views.PgPwSet));
    }
}
