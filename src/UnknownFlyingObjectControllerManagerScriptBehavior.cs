/*
 * Runs a UFO through three modes in turn: Approach flies horizontally over the target block,
 * Obtain beams it upward while shrinking it, and Escape flies to escapeX and destroys the whole
 * UFO object. Every frame, whatever the mode, the height bobs around the spawn height and the body
 * rocks slightly. The spawner must set target before Start runs. Explode can end any mode,
 * restoring physics and scale to a block still being carried.
 */
using UnityEngine;

public class UnknownFlyingObjectControllerManagerScriptBehavior : MonoBehaviour
{
    private enum Mode
    {
        Approach, Obtain, Escape
    }

    /// <summary>
    /// Seconds per full vertical bob; with 4 the UFO rises and falls once every 4 seconds by up to
    /// 0.45 units.
    /// </summary>
    public float yCycleDuration = 4;
    public float yMaxGain = .45f;
    public float speed = 2;

    public float rotCycleDuration = 6;
    public float rotMaxGain = 2;
    /// <summary>
    /// Arrival threshold for both horizontal flights and the vertical lift.
    /// </summary>
    private float minDistance = .05f;

    /// <summary>
    /// Spawn height captured in OnEnable; the bob overwrites y every frame, so flights change only
    /// x.
    /// </summary>
    private float initialY;
    private float yFrequency;
    private float rotFrequency;
    private float phi;

    public Transform lineStart;
    public float obtainSpeed = 0.8f;
    private LineRenderer beamRenderer;
    private ParticleSystem particleSystem;
    private Vector3 initialScale;
    /// <summary>
    /// Scale the target reaches when level with the UFO.
    /// </summary>
    Vector3 minScale = new Vector3(.3f, .3f, .3f);
    private Vector3 targetInitialPosition;

    public GameObject target { get; set; }
    public float escapeX { get; set; }
    public GameObject explosidosi;
    private Mode mode;

    private void OnEnable()
    {
        initialY = transform.position.y;
        yFrequency = 1f / yCycleDuration;
        rotFrequency = 1f / rotCycleDuration;
        beamRenderer = GetComponent<LineRenderer>();
        beamRenderer.enabled = false;
        // The first ParticleSystem under the parent is used, and emission stays off until the beam
        // starts.
        particleSystem = transform.parent.GetComponentInChildren<ParticleSystem>();
        var emission = particleSystem.emission;
        emission.enabled = false;
    }

    private void Start()
    {
        // Kept so Obtain can shrink from it and Explode can put it back.
        initialScale = target.transform.localScale;
        targetInitialPosition = target.transform.position;
    }

    private void Update()
    {
        switch(mode) {
            case Mode.Approach:
                Approach();
                break;
            case Mode.Obtain:
                Obtain();
                break;
            case Mode.Escape:
                Escape();
                break;
        }

        Vector3 position = transform.position;
        phi += Time.deltaTime;
        // theta advances 2π per second, so multiplying by a frequency gives that many cycles per
        // second.
        float theta = phi * 2 * Mathf.PI;

        position.y = initialY + Mathf.Sin(theta * yFrequency) * yMaxGain;
        transform.position = position;

        Vector3 rotation = transform.localEulerAngles;
        rotation.z = Mathf.Sin(theta * rotFrequency) * rotMaxGain;
        transform.localEulerAngles = rotation;

        if(beamRenderer.enabled) {
            // Only the beam start follows the UFO; the end stays where the target was when the
            // beam began.
            beamRenderer.SetPosition(0, lineStart.position);
        }
    }

    private void Approach()
    {
        var direction = target.transform.position.x - transform.position.x;
        var distance = Mathf.Abs(direction);
        Vector3 position = transform.position;
        if(distance > minDistance) {
            position.x += Time.deltaTime * Mathf.Sign(direction) * speed;
            transform.position = position;
            return;
        } else {
            var emission = particleSystem.emission;
            emission.enabled = true;
            beamRenderer.enabled = true;
            mode = Mode.Obtain;
            // Simulation is switched off so the block neither falls nor collides while lifted.
            target.GetComponent<Rigidbody2D>().simulated = false;
            beamRenderer.SetPosition(1, target.transform.position);
        }
    }

    private void Obtain()
    {
        Vector3 position = target.transform.position;

        var distance = Mathf.Abs(transform.position.y - position.y);
        var targetScale = initialScale;
        if(distance < 3) {
            // Example: a gap of 1.5 gives t 0.5, halfway between minScale and the original scale;
            // gaps of 3 or more keep full size.
            targetScale = Vector3.Lerp(minScale, initialScale, distance / 3);
        }

        if(distance > minDistance) {
            position.y += obtainSpeed * Time.deltaTime;
            target.transform.position = position;
        } else {
            particleSystem.Stop();
            particleSystem.Clear();
            var emission = particleSystem.emission;
            emission.enabled = false;
            beamRenderer.enabled = false;
            mode = Mode.Escape;
            // Clearing target skips the scale write below and keeps Explode from touching the
            // destroyed block.
            GameObject.Destroy(target.gameObject);
            target = null;
        }
        if(target != null)
            target.transform.localScale = targetScale;
    }

    private void Escape()
    {
        var direction = escapeX - transform.position.x;
        var distance = Mathf.Abs(direction);
        Vector3 position = transform.position;
        if(distance > minDistance) {
            position.x += Time.deltaTime * Mathf.Sign(direction) * speed;
            transform.position = position;
            return;
        }
        // Destroying the parent also removes the particle object stored beside the UFO.
        Destroy(transform.parent.gameObject);
    }

    public void Explode() {
        if(target != null) {
            // A block still held gets physics back so it falls, at its original size.
            target.GetComponent<Rigidbody2D>().simulated = true;
            target.transform.localScale = initialScale;
        }

        var explosion = Instantiate(explosidosi, transform.position, Quaternion.identity);
        explosion.GetComponent<ParticleSystem>().Play();
        // The explosion effect removes itself after 2 seconds.
        Destroy(explosion, 2);

        Destroy(transform.parent.gameObject);
    }
}
