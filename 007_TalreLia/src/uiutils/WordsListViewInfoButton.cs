/*
 * Image button whose bindable Command and WordIndex let a list row bind an action. A click runs
 * the command with the row's word index, and does nothing while no index is set.
 */
using System.Windows.Input;

namespace TalreLia.uiutils;

public class WordsListViewInfoButton : CustomImageGridButton
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand),
        typeof(CustomImageGridButton), default(ICommand), propertyChanged: OnCommandChanged);

    public static readonly BindableProperty WordIndexProperty = BindableProperty.Create("WordIndex", typeof(int?),
        typeof(CustomImageGridButton), default(int?), propertyChanged: OnWordIndexChanged);

    private ICommand command;

    public ICommand Command
    {
        get => command;
        set
        {
            command = value;
            // Removing before adding keeps a single OnClicked subscription, however often the
            // command is rebound.
            Clicked -= OnClicked;
            Clicked += OnClicked;
        }
    }

    private static void OnCommandChanged(BindableObject bindable, object oldCommand, object newCommand)
    {
        ((WordsListViewInfoButton)bindable).Command = (ICommand)newCommand;
    }

    private void OnClicked(object sender, EventArgs e)
    {
        if (WordIndex != null)
        {
            Command.Execute(WordIndex);
        }
    }

    private static void OnWordIndexChanged(BindableObject bindable, object oldWordIndex, object newWordIndex)
    {
        ((WordsListViewInfoButton)bindable).WordIndex = (int?)newWordIndex;
    }
}
