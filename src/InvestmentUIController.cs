/*
 * Unity component whose Start and Update hooks are empty, so it does nothing.
 */
using UnityEngine;

public class InvestmentUIController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
