/*
 * Turns a center transform about its up axis at a speed that eases toward orbitSpeed when started
 * and toward zero when stopped. Each target is counter-rotated by the same per-frame angle.
 * Enabling lays the targets out evenly on a circle of orbitRadius and restores the rotations
 * cached in Awake. StartFX and StopFX only toggle the started flag, and Update applies the motion
 * every frame.
 */
using UnityEngine;

public class FXOrbitTargets : MonoBehaviour
{
    /// <summary>
    /// Once stopped, the center keeps winding down only while its per-frame speed stays above this
    /// value.
    /// </summary>
    private const float STOP_THRESHOLD = 0.1f;

    // reference
    public Transform center;
    public Transform[] targets;

    // inspector
    public float orbitRadius = 2f;
    public float orbitSpeed = 45f; // Degrees/Sec
    public float smoothStep = 0.1f;
    public bool playOnAwake = false;

    // cache
    private Quaternion origCenterRotation = Quaternion.identity;

    // state
    private bool isStarted = false;
    private float centerCurrentSpeed = 0f;
    private Quaternion[] origTargetRotations;
    private float deltaAngle = 0f;

    void Awake()
    {
        Init();
    }

    void OnEnable()
    {
        Reset();
    }

    void Start()
    {
        if (playOnAwake)
        {
            StartFX();
        }
    }

    void Init()
    {
        if (center != null)
        {
            origCenterRotation = center.localRotation;
        }

        if (targets != null && targets.Length > 0)
        {
            origTargetRotations = new Quaternion[targets.Length];
            for (int i = 0; i < targets.Length; ++i)
            {
                origTargetRotations[i] = targets[i].localRotation;
            }
        }
    }

    void Update()
    {
        UpdateCenterRotation();
        UpdateTargetRotation();
    }

    private void UpdateCenterRotation()
    {
        if (center == null)
        {
            return;
        }

        if (isStarted || centerCurrentSpeed > STOP_THRESHOLD)
        {
            // The target is an angle for this frame: 45 degrees per second at 60 fps gives 0.75
            // degrees.
            float targetSpeed = isStarted ? orbitSpeed * Time.deltaTime : 0f;
            // smoothStep is passed as the blend factor between the current speed and the target
            // speed.
            float currentSpeed = GameUtils.SmoothStep(centerCurrentSpeed, targetSpeed, smoothStep);

            Vector3 axis = center.up;
            center.Rotate(axis, currentSpeed, Space.World);

            centerCurrentSpeed = currentSpeed;
            // deltaAngle keeps this frame's step for the targets. After StopFX the targets stop
            // counter-rotating even while the center is still slowing.
            deltaAngle = currentSpeed;
        }
    }

    private void UpdateTargetRotation()
    {
        if (targets == null || targets.Length == 0 || center == null)
        {
            return;
        }

        if (isStarted)
        {
            for (int i = 0; i < targets.Length; ++i)
            {
                // Turning by the negative angle about the same world axis cancels the center's
                // turn on each target's orientation.
                targets[i].Rotate(center.up, -deltaAngle, Space.World);
            }
        }
    }

    void StartFX()
    {
        isStarted = true;
    }

    void StopFX()
    {
        isStarted = false;
    }

    void Reset()
    {
        isStarted = false;
        PositionTargetsInOrbit();

        centerCurrentSpeed = 0f;

        if (center != null)
        {
            center.localRotation = origCenterRotation;
        }
    }

    private void PositionTargetsInOrbit()
    {
        if (targets == null || targets.Length == 0 || center == null)
        {
            return;
        }

        int numTargets = targets.Length;
        // Example: 4 targets give 90-degree steps, so they sit at 0, 90, 180 and 270 degrees about
        // center.up, starting from Vector3.back.
        float angleOffset = 360f / numTargets;
        Quaternion angleRotation;
        Vector3 localPos;

        Vector3 axis = center.up;
        Vector3 startDir = Vector3.back;

        for (int i = 0; i < numTargets; ++i)
        {
            float angle = i * angleOffset;
            angleRotation = Quaternion.AngleAxis(angle, axis);
            localPos = angleRotation * startDir;

            targets[i].position = center.position + (localPos.normalized * orbitRadius);

            // Only targets that have a rotation cached by Init get it restored.
            if (origTargetRotations != null && origTargetRotations.Length > i)
            {
                targets[i].localRotation = origTargetRotations[i];
            }
        }
    }
}
