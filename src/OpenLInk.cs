/*
 * Makes a button open a configured URL on each click: the child URL after SetIsChild, otherwise
 * the parent URL (the default, or after SetIsParent). It then raises ConsentPresed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OpenLInk : MonoBehaviour
{
    public Action ConsentPresed;

    [SerializeField]
    private Button _linkTextField;

    [SerializeField]
    private string _link;

    [SerializeField]
    private string _linkChild;

    private bool _child;

    private void Awake()
    {
        _linkTextField.onClick.AddListener(OnLinkClick);
    }

    public void SetIsChild()
    {
        _child = true;
    }

    public void SetIsParent()
    {
        _child = false;
    }

    private void OnLinkClick()
    {
        Application.OpenURL(_child ? _linkChild : _link);
        ConsentPresedMethod();
    }

    private void ConsentPresedMethod()
    {
        ConsentPresed?.Invoke();
    }
}
