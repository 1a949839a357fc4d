/*
 * Request payload classes sent as JSON. Every constructor stamps sourceId with
 * Application.version, so each payload names the app build that produced it without callers
 * setting it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class TransactionData
{
    public string type;
    public string entity;
    public string action;
    public int value;
    public string currency_type;
    public string userId;
    public string urrency_type;
    public string scene;
    public string save_id;
    public string sourceId;
    public int balance;

    public TransactionData()
    {
        sourceId = Application.version;
    }

}

/// <summary>
/// Unlike its neighbors, this class carries no Serializable attribute.
/// </summary>
public class BankData
{
    public string action;
    public int value;
    public string transaction_types;
    public string currency_type;
    public string scene;
    public string save_id;
    public string sourceId;
    public int balance;

    public BankData()
    {
        sourceId = Application.version;
    }
}

[System.Serializable]
public class ArticleData
{
    public int value;         
    public string id_game;   
    public string name;        
    public string save_id;
    public string sourceId;

    public ArticleData()
    {
        sourceId = Application.version;
    }
}


/// <summary>
/// HealthEventListener fills type, action, scene and save_id when a character dies and posts the
/// result to the actions endpoint through ApiManager.
/// </summary>
[System.Serializable]
public class ActionData
{
    public string type;
    public string action;
    public string scene;
    public string save_id;
    public string sourceId;

    public ActionData()
    {
        sourceId = Application.version;
    }
}

[System.Serializable]
public class TimeData
{
    public string type;  
    public string init; 
    public string end;  
    /// <summary>
    /// Minutes are a float, while value and balance in the other payloads are ints.
    /// </summary>
    public float minutes;  
    public string scene;    
    public string save_id; 
    public string sourceId;   

    public TimeData()
    {
        sourceId = Application.version;
    }
}

[System.Serializable]
public class QuestionnaireResponseData
{
    public string question;
    public string answer;
    public string sourceId;

    public QuestionnaireResponseData()
    {
        sourceId = Application.version;
    }
}

[System.Serializable]
public class QuestionnaireData
{
    /// <summary>
    /// Each response also carries its own sourceId from its constructor, beside this object's one.
    /// </summary>
    public List<QuestionnaireResponseData> responses;
    public string save_id;   
    public string sourceId;   

    public QuestionnaireData()
    {
        sourceId = Application.version;
    }
}
