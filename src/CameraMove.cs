using UnityEngine;

/// <summary>
/// The camera's own movement; effect switches it off while the birth animation drives the camera.
/// </summary>
public class CameraMove : MonoBehaviour
{
    private static CameraMove scope;
    private Vector3 startPosition;

    void Awake()
    {
        scope = this;
        startPosition = transform.position;
    }

    /// <summary>
    /// Puts the camera back where it started.
    /// </summary>
    public static void ResetCamera()
    {
        scope.transform.position = scope.startPosition;
    }
}
