/*
 * Turns clicks on a TextMeshPro text into opened links: the ID of the clicked link picks one of
 * two fixed URLs, which Application.OpenURL opens.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class TMPLinkHandler : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI tmpText;

    private readonly string autorizationLink = "https://www.foundation.example/docs/consent-clause.pdf";
    private readonly string privacyPolicyLink = "https://www.foundation.example/privacy-policy/";
    public void OnPointerClick(PointerEventData eventData)
    {
        // A null camera suits a Screen Space Overlay canvas; a result of -1 means the click hit no
        // link.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpText, eventData.position, null);
        if (linkIndex != -1) 
        {
            TMP_LinkInfo linkInfo = tmpText.textInfo.linkInfo[linkIndex];
            string linkID = linkInfo.GetLinkID();
            // Any other link ID is ignored, and so is a click outside every link.
            if (linkID == "tratamiento")
            {
                Debug.Log("Abrir autorización de tratamiento de datos");
                Application.OpenURL(autorizationLink);
                return;
            }
            if (linkID == "privacidad")
            {
                Debug.Log("Abrir política de privacidad");
                Application.OpenURL(privacyPolicyLink);
                return;
            }
        }
    }
}
