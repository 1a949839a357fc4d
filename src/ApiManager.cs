using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

// Representa cada petición en la cola.
// Guardamos method, endpoint, jsonData y callback, para poder reenviar más adelante si falla.
[Serializable]
public class RequestData
{
    public string Method;             // "POST" o "DELETE"
    public string Endpoint;           // p.ej. "save"
    public string JsonData;           // cuerpo JSON (solo para POST)
    /// <summary>
    /// The pump uses this flag to decide whether an autosave may run once the request has been
    /// delivered.
    /// </summary>
    public bool IsEpCandidate;        // true si la tarea actual se resolvería con AutoSave

    /// <summary>
    /// The callback is not persisted, so requests restored from PlayerPrefs after a restart deliver
    /// with no callback.
    /// </summary>
    [NonSerialized] public System.Action<string> Callback; // no serializable

    public RequestData(string method, string endpoint, string jsonData, System.Action<string> callback, 
        bool isEpCandidate = false)
    {
        Method = method;
        Endpoint = endpoint;
        JsonData = jsonData;
        Callback = callback;
        IsEpCandidate = isEpCandidate;
    }
}

/// <summary>
/// Single persistent queue. Requests go out strictly in order, one at a time, and the head blocks
/// the rest until it is delivered.
/// </summary>
public class ApiManager : MonoBehaviour
{
    public string bearerToken = "YOUR_BEARER_TOKEN";
    public string refreshToken = null;

    public EnviromentSO enviroment;
    
    [Header("Persistence Keys")]
    private const string TokenKey = "BearerToken";
    private const string RefreshTokenKey = "RefreshToken";
    private const string RequestQueueKey = "RequestQueueOffline";

    [Header("Retry/Backoff")]
    [SerializeField] private float initialBackoffSeconds = 1.0f;
    [SerializeField] private float maxBackoffSeconds = 30f;
    [SerializeField] private int maxRefreshAttemptsPerItem = 1;

    [Header("Coalescing")]
    [SerializeField] private float coalesceWindowSeconds = 0.85f;

    [Header("Behavior")]
    [Tooltip("Si true, los 4xx cuentan como 'entregados' y se retiran. Por defecto false para NO perder datos.")]
    [SerializeField] private bool treatClientErrorAsDelivered = false;

    // Coalescing por clave
    private readonly Dictionary<string, float> _lastEnqueueTimeByKey = new Dictionary<string, float>();
    
    private int _lastEnqueueFrame = -1;

    // Cola de peticiones pendientes de envío
    private readonly List<RequestData> _queue = new List<RequestData>();
    private bool _pumpRunning = false;

    [Header("Testing")]
    [SerializeField] public bool isTesting;
    
    public static ApiManager Instance { get; private set; }
    public static string UserId { get; private set; }

    // Backoff global
    private float _currentBackoff;
    private System.Random _rng;

    // Anti direcivas duplicadas
    private string _lastEnqueueKey = null;

    public event Action SessionExpired;
    public bool CanAutoSave { get; private set; } = false;

    /// <summary>
    /// The first instance wins and survives scene loads. Later copies destroy themselves before
    /// they can load state or start a second pump.
    /// </summary>
    private void Awake()
    {
        // Singleton
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        _rng = new System.Random();
        _currentBackoff = initialBackoffSeconds;

        if (isTesting==false)
        {
            LoadBearerToken();
            LoadQueueOnce();
            StartPumpIfNeeded();
        }
    }

    /// <summary>
    /// Saves only on pause, not on resume. On mobile, pause can be the last callback before the
    /// process is killed.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause && isTesting==false) PersistQueue();
    }

    private void OnApplicationQuit()
    {
        if (isTesting==false) PersistQueue();
    }

    #region Persistencia

    [Serializable]
    private class RequestQueueWrapper
    {
        public List<RequestData> Requests;
    }

    private void LoadBearerToken()
    {
        if (isTesting)
            return;
        // Recuperar token si existe en PlayerPrefs
        if (PlayerPrefs.HasKey(TokenKey))
            bearerToken = PlayerPrefs.GetString(TokenKey);

        if (PlayerPrefs.HasKey(RefreshTokenKey))
            refreshToken = PlayerPrefs.GetString(RefreshTokenKey);
    }

    /// <summary>
    /// Replaces the in-memory queue instead of merging. A null wrapper or list gives an empty
    /// queue.
    /// </summary>
    private void LoadQueueOnce()
    {
        if (isTesting)
            return;
        if (PlayerPrefs.HasKey(RequestQueueKey))
        {
            var wrapper = JsonUtility.FromJson<RequestQueueWrapper>(PlayerPrefs.GetString(RequestQueueKey));
            var list = (wrapper != null && wrapper.Requests != null) ? wrapper.Requests : new List<RequestData>();
            _queue.Clear(); _queue.AddRange(list);
        }
    }

    /// <summary>
    /// Writes the whole queue on every change, so a crash loses at most the change being made.
    /// </summary>
    private void PersistQueue()
    {
        if (isTesting)
            return;
        var wrapper = new RequestQueueWrapper { Requests = _queue };
        string json = JsonUtility.ToJson(wrapper);
        PlayerPrefs.SetString(RequestQueueKey, json);
        PlayerPrefs.Save();
    }

    public void SaveBearerToken(string token, string refreshToken)
    {
        if (isTesting)
            return;
        bearerToken = token;
        this.refreshToken = refreshToken;
        PlayerPrefs.SetString(TokenKey, token);
        PlayerPrefs.SetString(RefreshTokenKey, refreshToken);
        PlayerPrefs.Save();
    }

    public static void SetUserId(string userId)
    {
        UserId = userId;
    }

    #endregion

    #region API pública
    // Método para encolar y enviar un POST usando la cola
    public void PostRequest(string endpoint, string jsonData, Action<string> callback, bool isEpCandidate = true)
    {
        EnqueueRequest(new RequestData("POST", endpoint, jsonData, callback, isEpCandidate));
        StartPumpIfNeeded();
    }

    // Método para encolar y enviar un DELETE usando la cola
    public void DeleteRequest(string endpoint, Action<string> callback, bool isEpCandidate = true)
    {
        EnqueueRequest(new RequestData("DELETE", endpoint, null, callback, isEpCandidate));
        StartPumpIfNeeded();
    }
    #endregion

    #region Cola 

    /// <summary>
    /// True only when the head is an EP candidate and no later queued request is one, so the
    /// autosave fires once, after the last of them.
    /// </summary>
    private bool IsLastEpInQueue(int headIndex)
    {
        // Busca la última acción que es candidata a EP en la cola
        if (headIndex < 0 || headIndex >= _queue.Count) return false;
        // Primero que la actual sea EP
        if (!_queue[headIndex].IsEpCandidate) return false;
        // Luego que NO exista otra EP después.
        for (int i = headIndex+1; i < _queue.Count; i++)
            if (_queue[i].IsEpCandidate) return false;
        return true;
    }

    /// <summary>
    /// Two requests are duplicates only when method, endpoint and body all match exactly, byte for
    /// byte.
    /// </summary>
    private static string BuildRequestKey(RequestData r)
    {
        string bodyKey = string.IsNullOrEmpty(r.JsonData) ? "" : r.JsonData;
        return r.Method + "|" + r.Endpoint + "|" + bodyKey;
    }

    /// <summary>
    /// Merges a repeat of the last queued request instead of appending it. Only the tail is ever
    /// replaced, never the head being sent unless it is also the tail.
    /// </summary>
    private void EnqueueRequest(RequestData requestData)
    {
        string key = BuildRequestKey(requestData);
        float now = Time.unscaledTime;
        int lastIndex = _queue.Count - 1;

        // Coalesce si es el mismo key y es el mismo frame - Algo así como por si al dar en boton si se quejaba doble
        if (_lastEnqueueKey == key && Time.frameCount == _lastEnqueueFrame && lastIndex >= 0)
        {
            _queue[lastIndex] = requestData; // sustituye
            PersistQueue();
            return;
        }

        // Coalesce temporal: si la entrada anterior es igual y cae dentro de la ventana o frame, reemplazamos
        if (lastIndex >= 0)
        {
            string lastKey = BuildRequestKey(_queue[lastIndex]);
            // The window is measured from the last enqueue of that key. With a 0.85 s window,
            // repeats at 0.0 s and 0.5 s merge, and one at 1.0 s is appended.
            if (lastKey == key && _lastEnqueueTimeByKey.TryGetValue(lastKey, out var lastTime))
            {
                if ((now - lastTime) < coalesceWindowSeconds)
                {
                    _queue[lastIndex] = requestData; // reemplaza
                    _lastEnqueueTimeByKey[key] = now;
                    _lastEnqueueKey = key;
                    _lastEnqueueFrame = Time.frameCount;
                    PersistQueue();
                    return;
                }

            }

        }
        // Si no se coalesció, encolar como nuevo
        _queue.Add(requestData);
        _lastEnqueueTimeByKey[key] = now;
        _lastEnqueueKey = key;
        _lastEnqueueFrame = Time.frameCount;
        PersistQueue();
    }

    /// <summary>
    /// The flag stops a second coroutine from sending the same head twice in parallel.
    /// </summary>
    private void StartPumpIfNeeded()
    {
        if (_pumpRunning) return;
        _pumpRunning = true;
        StartCoroutine(QueuePumpCoroutine());
    }

    /// <summary>
    /// Loops until the queue is empty. Failed requests stay at the head and are retried, so nothing
    /// after them is sent until they succeed or are dropped as delivered.
    /// </summary>
    private IEnumerator QueuePumpCoroutine()
    {
        while (_queue.Count > 0)
        {
            RequestData head = _queue[0];
            bool finished = false;
            bool delivered = false;
            string responseBody = null;

            // Envío una vez; si falla se reintenta la misma petición tras el backoff
            yield return SendOnceWithOptionalRefresh(head, (ok, resp, clientError) => {
                finished = true; delivered = ok; responseBody = resp;
                // A 4xx counts as delivered only when treatClientErrorAsDelivered is set;
                // otherwise it is retried like any other failure.
                if (clientError) delivered = treatClientErrorAsDelivered == true ? true : false;
            });

            if (!finished) 
            {
                yield return new WaitForSeconds(_currentBackoff);
            }
            else if (delivered)
            {
                // Must be checked before RemoveAt, because it looks at index 0.
                bool isLastEp = IsLastEpInQueue(0);

                _queue.RemoveAt(0);
                PersistQueue();
                _currentBackoff = initialBackoffSeconds;

                if (isLastEp)
                {
                    CanAutoSave = true;
                    BedController.SetAutoSave?.Invoke();
                }
                else CanAutoSave = false;

                // The callback runs after the removal and the persist, so it sees the queue
                // without this request.
                head.Callback?.Invoke(responseBody);
                // Continúa con el siguiente en cola
            }
            else
            {
                // Transitorio que falló: aplico backoff con jitter y reintento la misma petición
                // Nota: si derivaba de un 401 sin refresh válido, tratamos como transitorio para no bloquear la cola.
                float jitter = (float)(_rng.NextDouble() * 0.2 + 0.9);
                _currentBackoff = Mathf.Min(maxBackoffSeconds, _currentBackoff * 2f) * jitter;

                yield return new WaitForSeconds(_currentBackoff);
            }
        }
        _pumpRunning = false;
    }
    #endregion

    #region HTTP
    /// <summary>
    /// Reports exactly once through onDone as (delivered, body, clientError). A 401 or 403 triggers
    /// one token refresh and one resend.
    /// </summary>
    private IEnumerator SendOnceWithOptionalRefresh(RequestData req, Action<bool, string, bool> onDone)
    {
        // Primer intento
        using var wr = BuildUnityWebRequest(req);
        yield return wr.SendWebRequest();

        bool ok = wr.responseCode >= 200 && wr.responseCode <= 299;
        bool clientError4xx = wr.responseCode >= 400 && wr.responseCode <= 499;
        bool is401or403 = wr.responseCode == 401 || wr.responseCode == 403;
        // The && binds tighter than ||, so this is a connection error, or a protocol error with a
        // status of 500 or more.
        bool transient = (wr.result == UnityWebRequest.Result.ConnectionError || 
                        wr.result == UnityWebRequest.Result.ProtocolError && wr.responseCode >= 500);

        if (ok) { onDone?.Invoke(true, wr.downloadHandler.text, false); yield break; }

        // Manejo de proveedor externo (REFRESH TOKEN)
        /*
 Si el servidor devuelve 401 significa que el token captado es inválido, en este caso 
 hacemos un request para revalidar el usuario y hacemos retry de la solicitud para no perder los datos.
 */
        if (is401or403 && maxRefreshAttemptsPerItem > 0)
        {
            bool refreshed = false;

            // Intento refrescar el token
            yield return RefreshTokenCoroutine(() => { refreshed = true; },
                                               () => { refreshed = false; });

            if (refreshed)
            {
                // Reintento una vez con el nuevo token
                using var wr2 = BuildUnityWebRequest(req);
                yield return wr2.SendWebRequest();

                bool ok2 = wr2.responseCode >= 200 && wr2.responseCode <= 299;
                bool clientError4xx2 = wr2.responseCode >= 400 && wr2.responseCode <= 499;

                if (ok2) { onDone?.Invoke(true, wr2.downloadHandler.text, false); yield break; }
                // A 4xx after the refresh reports a client error, which is retried unless
                // treatClientErrorAsDelivered is set.
                if (clientError4xx2) { onDone?.Invoke(false, wr2.downloadHandler.text, true); yield break; }
                // seguía fallando por transitorio
                onDone?.Invoke(false, null, false);
                yield break;
            }
            else
            {
                // No se pudo refrescar: tratamos como transitorio
                onDone?.Invoke(false, null, false);
                yield break;
            }
        }
        if (clientError4xx)
        {
            // 4xx distintos a 401/403: se reportan como error de cliente
            onDone?.Invoke(false, wr.downloadHandler.text, true);
        }
        else if (transient)
        {
            onDone?.Invoke(false, null, false);
        }
        else
        {
            // Otro caso raro: tratamos como transitorio (sin perder datos)
            onDone?.Invoke(false, wr.downloadHandler.text, false);
        }
    }

    /// <summary>
    /// The token is read when the request is built, so a resend after a refresh carries the new
    /// bearer.
    /// </summary>
    private UnityWebRequest BuildUnityWebRequest(RequestData requestData)
    {
        string fullUrl = enviroment.CurrentServerUrl + "/" + requestData.Endpoint;

        if (requestData.Method == "POST")
        {
            var www = new UnityWebRequest(fullUrl, "POST");
            byte[] body = new UTF8Encoding().GetBytes(requestData.JsonData ?? "");
            www.uploadHandler = new UploadHandlerRaw(body);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("Authorization", "Bearer " + bearerToken);
            return www;
        }
        else if (requestData.Method == "DELETE")
        {
            var www = UnityWebRequest.Delete(fullUrl);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Authorization", "Bearer " + bearerToken);
            return www;
        }
        else
        {
            throw new NotSupportedException("HTTP method not supported: " + requestData.Method);
        }
    }
    #endregion

    #region Refresh token

    [Serializable]
    private class RefreshTokenResponse
    {
        public string access_token;
        public string expires_in;
        public string token_type;
        public string refresh_token;
        public string id_token;
        public string user_id;
        public string project_id;
    }

    /// <summary>
    /// Exchanges the refresh token through the Firebase secure token endpoint. It stores both new
    /// tokens, because a refresh token that is returned replaces the old one.
    /// </summary>
    private IEnumerator RefreshTokenCoroutine(Action onSuccess, Action onFailure)
    {
        if (string.IsNullOrEmpty(refreshToken))
        {
            onFailure?.Invoke();
            yield break;
        }

        string url = "https://securetoken.googleapis.com/v1/token?key=" + enviroment.CurrentFirebaseApiKey;

        WWWForm form = new WWWForm();
        form.AddField("grant_type", "refresh_token");
        form.AddField("refresh_token", refreshToken);

        using UnityWebRequest www = UnityWebRequest.Post(url, form);
        www.downloadHandler = new DownloadHandlerBuffer();

        www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");

        yield return www.SendWebRequest();

        // HTTP errors and network errors both fail the refresh, so the caller falls back to
        // backoff.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("Error refreshing token: " + www.error);
            onFailure?.Invoke();
            yield break;
        }

        RefreshTokenResponse response = JsonUtility.FromJson<RefreshTokenResponse>(www.downloadHandler.text);

        // A reply with no id_token counts as a failure, so the stored tokens are left unchanged.
        if (!string.IsNullOrEmpty(response.id_token))
        {
            bearerToken = response.id_token;
            refreshToken = response.refresh_token;
            PlayerPrefs.SetString(TokenKey, bearerToken);
            PlayerPrefs.SetString(RefreshTokenKey, refreshToken);
            PlayerPrefs.Save();
            onSuccess?.Invoke();
        }
        else
        {
            onFailure?.Invoke();
        }
    }
    #endregion
}
