using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterType : MonoBehaviour
{
    public bool IsPlayer = false;
}
// Esta clase conectará los eventos de salud, absorbiendo y revisando la información del jugador.
// En muerte se envía la data a la API con las etiquetas solicitadas.
public class HealthEventListener : MonoBehaviour,
    MMEventListener<HealthChangeEvent>,
    MMEventListener<MMStateChangeEvent<CharacterStates.CharacterConditions>>
{
    private void OnEnable()
    {
        // Evento de cambio de salud si quisieras reaccionar en vida
        this.MMEventStartListening<HealthChangeEvent>();
        // Evento de cambio de estado, p.ej. en muerte
        this.MMEventStartListening<MMStateChangeEvent<CharacterStates.CharacterConditions>>();
    }

    private void OnDisable()
    {
        this.MMEventStopListening<HealthChangeEvent>();
        this.MMEventStopListening<MMStateChangeEvent<CharacterStates.CharacterConditions>>();
    }

    // Si quisieras reaccionar cuando cambia la vida mientras muere, lo puedes agregar aquí
    public void OnMMEvent(HealthChangeEvent healthChangeEvent)
    {
        
    }

    // Se dispara cuando el personaje cambia de estado (incluida la muerte)
    public void OnMMEvent(MMStateChangeEvent<CharacterStates.CharacterConditions> stateChangeEvent)
    {
        // Verificamos si el nuevo estado es Dead
        if (stateChangeEvent.NewState == CharacterStates.CharacterConditions.Dead)
        {
            // Extraemos la Health de 'stateChangeEvent.Target'
            Health affectedHealth = stateChangeEvent.Target.GetComponent<Health>();
            if (affectedHealth != null)
                HandleDeath(affectedHealth);
        }
    }

    /// <summary>
    /// The player is recognised by a substring of the object's name. When the player dies the fight
    /// is lost; any other death counts as a win.
    /// </summary>
    private void HandleDeath(Health affectedHealth)
    {
        var isPlayer = affectedHealth.gameObject.name.Contains("New_Player_Cash");
        string actionValue = isPlayer ? Actions.Lose.ToString(): Actions.Win.ToString();
        string typeValue = isPlayer ? Types.Lifes.ToString(): Types.Fight.ToString();
        SendDeathDataToAPI(typeValue, actionValue);
    }

    
    /// <summary>
    /// Goes through the offline queue, so a death with no connection is sent later and is not lost.
    /// </summary>
    private void SendDeathDataToAPI(string type, string action)
    {
        // Armo el objeto ActionData con "win" o "lose", type=fight o lifes, scene=NombreEscena
        var actionData = new ActionData
        {
            type = type, 
            action = action, 
            scene = SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId 
        };
        
        actionData.sourceId = Application.version;
        string jsonData = JsonUtility.ToJson(actionData);
        
        // Llamo al endpoint "actions" para poder registrar la data
        ApiManager.Instance.PostRequest("actions", jsonData, callback: null);
    }
}
