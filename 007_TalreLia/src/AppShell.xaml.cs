/*
 * Application shell whose layout comes from the XAML loaded by InitializeComponent.
 */
namespace TalreLia;

public partial class AppShell : Shell {
    public AppShell() {
        InitializeComponent();
    }
}
