/*
 * Carries a completed purchase's details to its control: product id, name, totem flag and,
 * optionally, a totem reward packet. The packet constructor sets both IsTotem and UsePacket, while
 * the other constructor leaves UsePacket false. For one specific product id, Begin ends the popup
 * at once, so no success UI is shown.
 */
using UserInterface.System;

public class PurchaseSuccessPopup : Popup
{
    public PurchaseSuccessPopup(string productId, string productName, bool isTotem = false)
    {
        ProductId = productId;
        ProductName = productName;
        IsTotem = isTotem;
        UsePacket = false;
    }

    public PurchaseSuccessPopup(string productId, string productName, TotemRewardPacket totemPacket)
    {
        ProductId = productId;
        ProductName = productName;
        TotemPacket = totemPacket;
        IsTotem = true;
        UsePacket = true;
    }

    protected override string UiToLoad
    {
        get { return "PurchaseSuccessPopup"; }
    }

    public string ProductId { get; private set; }

    public string ProductName { get; private set; }

    public bool IsTotem { get; private set; }

    public bool UsePacket { get; private set; }

    public TotemRewardPacket TotemPacket { get; private set; }

    public override void Begin()
    {
        if (ProductId == "foresthome.virtual.roadblock")
        {
            End();
            return;
        }

        base.Begin();
    }
}
