/// <summary>
/// The terms notice shown after a death until dismissed; the HUD shows and closes it, and its close
/// button calls Close.
/// </summary>
public class LegalBanner : APopup {
}
