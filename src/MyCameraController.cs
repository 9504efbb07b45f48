using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

/// <summary>
/// Puts the camera on the player at each stage start and, while a level runs, never lets it go
/// down: the bottom boundary follows the camera up, so a falling player leaves the view.
/// </summary>
public class MyCameraController : MonoBehaviour
{
    [SerializeField] private PlayerController _playerController;

    private Camera _camera;
    private ProCamera2D _proCamera;
    private ProCamera2DNumericBoundaries _boundaries;

    public void Init()
    {
        _camera = GetComponent<Camera>();
        _proCamera = GetComponent<ProCamera2D>();
        _boundaries = GetComponent<ProCamera2DNumericBoundaries>();
        _boundaries.UseBottomBoundary = true;
    }

    public void StartStage()
    {
        Vector3 target = _playerController.transform.position;
        Vector2 offset = _proCamera.CameraTargets[0].TargetOffset;
        transform.position = new Vector3(target.x + offset.x, target.y + offset.y, transform.position.z);
        _boundaries.BottomBoundary = transform.position.y - _camera.orthographicSize;
    }

    private void LateUpdate()
    {
        if (!_playerController.IsRuningLevel || _playerController.IsDie) return;
        float bottom = transform.position.y - _camera.orthographicSize;
        if (bottom > _boundaries.BottomBoundary) _boundaries.BottomBoundary = bottom;
    }
}
