using UnityEngine;

/// <summary>
/// Empty behaviour; nothing happens in Start or Update.
/// </summary>
public class Kub : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
