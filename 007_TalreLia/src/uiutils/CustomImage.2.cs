using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalreLia.uiutils;

/// <summary>
/// Image that raises its own event whenever Source changes, so listeners need not filter every
/// property change.
/// </summary>
public class CustomImage : Image {
    public string ImageSourceName {
        set {
            Source = value;
        }
    }
    
    // Used for extreme cases when we need to display an error dialog but the context is no more reliable
    public static void DisplayDelayedErrorDialog() {
        Microsoft.Maui.Controls.Application.Current!.Dispatcher.DispatchDelayed(new TimeSpan(0, 0, 0, 0, 700), () => {
            SingletonContext.Instance.CurrentPage.DisplayMessageDialog("Jeu", "Image not found");
        }); 
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        base.OnPropertyChanged(propertyName);
        // Only Source changes are forwarded to SourcePropertyChanged; base notifications still go
        // out for every property.
        if (propertyName == SourceProperty.PropertyName) {
            // Invoke an event to notify that the Source property has changed
            SourcePropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public event PropertyChangedEventHandler? SourcePropertyChanged;
}
