/*
 * Builds the exchange in three linked pieces: a settings instance made in memory, a UI controller
 * on the canvas whose frame holds the two coin texts and the buy, sell and close buttons (each
 * raising its own UIEventTypes value), and a MoneyExchangeHandler that is given both.
 */
using UnityEngine;

/// <summary>Level 1's orc-coin exchange: Interact by the OrcExchanger opens it (the zone's UnityEvent).</summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildExchange()
    {
        var settings = ScriptableObject.CreateInstance<MoneyExchangerSettingsSO>();
        // Only the rate is set; this settings instance is not one of the project's saved assets.
        settings.exchangeRate = 5;
        var frame = Object("ExchangeFrame", canvas);
        var ui = Add<MoneyExchangerUIController>("MoneyExchanger", canvas);
        Set(ui, "shopFrame", frame.transform);
        Set(ui, "commonMoneyText", Text("ExchangeCoins", frame.transform));
        Set(ui, "orcMoneyText", Text("ExchangeOrcCoins", frame.transform));
        Set(ui, "shopButtons", new[]
        {
            Interactable("ExchangeBuyButton", frame.transform, "Comprar moneda orco", UIEventTypes.Buy),
            Interactable("ExchangeSellButton", frame.transform, "Vender moneda orco", UIEventTypes.Sell),
            Interactable("ExchangeCloseButton", frame.transform, "Cerrar", UIEventTypes.Close),
        });
        // beside the money handler, whose coins it trades
        var exchange = money.gameObject.AddComponent<MoneyExchangeHandler>();
        Set(exchange, "uiController", ui);
        Set(exchange, "settings", settings);
        var exchanger = Object("OrcExchanger");
        exchanger.transform.localPosition = new Vector3(-12, 0);
        // The zone calls the handler's OpenShop, not the UI controller.
        Zone(exchanger, "Cambiar monedas", exchange.OpenShop);
    }
}
