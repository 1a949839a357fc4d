using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>Level 1's onboarding: the hints (by indication id) and the controller. The intro's end starts the move step,
    /// whose end starts the dependent steps (inventory and "Pan", then the map); dialogue Lua starts and closes the
    /// independent ones (move, interact, teleport with the first pad, attack, investments); the portfolio tab's button is
    /// the controller's InvestmentOpen.</summary>
    void BuildOnBoarding()
    {
        var view = BuildOnBoardingView(
            (0, "Camina con las flechas"), (25, "¡Muy bien! Sigue tus misiones en la pantalla"),
            (1, "Abre el inventario con la tecla I"), (2, "Haz clic en el Pan"), (3, "Usa el Pan con la tecla Fin"),
            (4, "Cierra el inventario con la tecla I"),
            (5, "Abre el mapa (Cambiar arma)"), (6, "Este es el mapa del reino"), (7, "Aquí ves dónde estás"),
            (23, "Abre tus misiones"), (24, "Elige una misión"),
            (8, "Activa el teletransportador"), (9, "¡Llegaste! Los teletransportadores te llevan lejos"), (10, "Ataca con tu arma"),
            (11, "Acércate y pulsa Interactuar"),
            (12, "Habla con Bobby sobre invertir"), (13, "Abre el inventario"), (14, "Abre la pestaña Inversiones"),
            (18, "Aquí están tus inversiones"), (19, "Cada día te dan ganancias"), (20, "También pueden tener deudas"),
            (21, "Mira cuánto ganas en total"), (22, "Puedes venderlas cuando quieras"), (26, "Puedes aportar cada día"),
            (27, "Haz clic en Aportar"), (28, "¡Bien! Aportar hace crecer tu inversión"));
        var onBoarding = view.gameObject.AddComponent<OnBoardingController>();
        var minimap = canvas.Find("Minimap/MinimapPanel");
        Set(onBoarding, "inventoryInputManager", inventoryInput);
        Set(onBoarding, "weaponReference", sword);
        Set(onBoarding, "pomiButton", minimap.Find("MinimapMissions/MissionsButton").GetComponent<BaseElementInteractable>());
        Set(onBoarding, "closeMapButton", minimap.Find("MinimapCloseButton").GetComponent<BaseElementInteractable>());
        Set(onBoarding, "minimapMissionUIView", minimap.Find("MinimapMissions").GetComponent<MinimapMissionUIView>());
        Set(onBoarding, "teleporter", GameObject.Find("Teleport" + TeleportPads[0].name).GetComponent<Teleporter>());
        Set(onBoarding, "closeTeleportButton", canvas.Find("TeleportPanel/TeleportFrame/CloseTeleportButton").GetComponent<Button>());

        videoManager.OnVideoComplete[1].AddListener(() => onBoarding.ActivateStep(0));
        inventoryPanel.Find("InventoryTabs/PortfolioTab").GetComponent<Button>().onClick.AddListener(onBoarding.InvestmentOpen);
    }
}
