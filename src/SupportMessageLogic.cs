/*
 * Builds the slide for a support message whose payload is a key in ProductList.AllProducts. The
 * subtitle names the product, or shows the error text when the key is unknown. Accepting restores
 * the product by that payload. There is no picture, and the avatar id is empty.
 */
using System;
using I2.Loc;
using Purchasing;
using UnityEngine;
using UserInterface.MessageSlide;


public class SupportMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return ScriptLocalization.Get("MSGS_Support");
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var product = ProductList.AllProducts.ContainsKey(linkedMessage.message.payload) ? ProductList.AllProducts[linkedMessage.message.payload] : null;
        var title = MessageTitle;
        var subtitle = product != null ? string.Format(ScriptLocalization.Get("MSGS_SupportSubtext"), product.GetProductName())
            : ScriptLocalization.Get("MSGS_SupportError");
        Sprite pic = null;
        Action<bool> onAccept = delegate(bool acceptAll) {
            // This runs even when the product lookup failed, passing the raw payload to
            // RestoreProduct.
            ProductList.RestoreProduct(linkedMessage.message.payload);
        };

        var icon = GetMessageSprite("Support");
        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Accept", linkedMessage.message, string.Empty);
    }
}
