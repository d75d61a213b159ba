/*
 * Activates a key for a visitor by passing the stored key with the visitor's last name, first name
 * and email to the shared security tool.
 */
using TalreLia.dialogs;
using TalreLia.pages;

namespace TalreLia.security;

public class ActivateVisitorKeyTask : ActivateKeyTask<VisitorFormDialog>
{
    public ActivateVisitorKeyTask(VisitorFormDialog dialog, string activationKey, string lastName, string firstName, string email)
        : base(dialog, activationKey)
    {
        LastName = lastName;
        FirstName = firstName;
        Email = email;
    }

    private string LastName { get; }
    private string FirstName { get; }
    private string Email { get; }

    protected override string? Run(ref bool isVisitorKey)
    {
        // The tool may update isVisitorKey through the ref argument, and its nullable string
        // result is returned unchanged.
        return BasePage.SecurityTool.ActivateKey(ActivationKey, ref isVisitorKey, LastName, FirstName, Email);
    }
}
