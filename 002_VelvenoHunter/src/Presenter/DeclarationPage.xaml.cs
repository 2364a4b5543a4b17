using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class DeclarationPage : HunterPageBase<DeclarationViewModel>
{
    /// <summary>
    /// The tap handler and the focus handler share this one instance, so both work on the same
    /// focus state.
    /// </summary>
    private Behaviors.CustomEntryBehavior entryBehavior;

    // Assigned by InitializeComponent, which builds the view in code.
    private StackLayout layout;
    private Entry qtyEntry;
    private Entry territoryEntry;

    public DeclarationPage(DeclarationViewModel viewmodel)
        : base(viewmodel)
    {
        this.InitializeComponent();

        // initialize behavior and attach to Entry
        this.entryBehavior = new Behaviors.CustomEntryBehavior();
        // The behavior can only be attached after InitializeComponent, because qtyEntry is created
        // there.
        this.qtyEntry.Behaviors.Add(this.entryBehavior);
    }

    // Trigger focus when user taps the Quantity label
    private void Quantity_Tapped(object sender, EventArgs e)
    {
        // request behavior to focus Entry
        this.entryBehavior.RequestFocus();
    }

    // Track explicit focus events and handle manual refocus when focused
    private void QtyEntry_Focused(object sender, FocusEventArgs e)
    {
        // mark explicit focus in behavior
        this.entryBehavior.MarkExplicitFocusRequest();
        // Clear text
        this.qtyEntry.Text = string.Empty;
    }

    /// <summary>
    /// Slides the form up 150 units over 50 ms so the keyboard does not hide the field. The
    /// animation is not awaited.
    /// </summary>
    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        // focused
        this.layout.TranslateTo(0, -150, 50);
    }

    /// <summary>
    /// Returns the form to its resting offset of zero.
    /// </summary>
    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        // unfocused
        this.layout.TranslateTo(0, 0, 50);
    }
}
