using UnityEngine;

public class ClockLogic : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns the dial clockwise at three degrees per second, independent of frame rate.
        GetComponent<RectTransform>().Rotate(new Vector3(0, 0, 3 * Time.deltaTime * -1));
    }
}
