/*
 * Base for bindable view models: CallerMemberName fills in the calling property's name when no
 * name is passed.
 */
using System.ComponentModel;

namespace TalreLia.uiutils;

public class ObservableProperty : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
