/*
 * Maps a JSON object whose data array lists name-only entries.
 */
using System;
using System.Collections.Generic;
using TMPro;

[Serializable]
public class ResponseWrapper
{
    public List<StandardData> data;
}
[System.Serializable]
public class StandardData
{
    public string name;
}
