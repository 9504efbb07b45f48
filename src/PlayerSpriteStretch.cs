/*
 * Shapes the player sprite. Every frame it turns to face the velocity direction. A dash stretches
 * it narrower and taller, and a coroutine then steps it back to the normal scale. Death restores
 * the normal scale at once.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

public class PlayerSpriteStretch : MonoBehaviour
{

    public Vector2 _normalScale;
    public Rigidbody2D _PlayerRb2d;
    public PlayerController _PlayerController;

    void Awake()
    {
        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<Vector2>("dash", gameObject, (Vector2 _dashVector) =>
        {
            Stretch(_dashVector);
            // Every dash starts another reset coroutine, so overlapping dashes run several at
            // once, and each one adds its own step.
            StartCoroutine(ResetScale());
        });

        EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, (bool _playerIsDie) =>
        {
            if (_playerIsDie)
            {
                transform.localScale = new Vector3(_normalScale.x, _normalScale.y, 1);
            }
        });
    }

    // Update is called once per frame
    public void Update () {

        Rotate();

	}

    public void Rotate()
    {

        Vector3 _normalizedVelocity = _PlayerRb2d.velocity.normalized;
        // Atan2 measures from +x, and subtracting 90 turns the sprite's up axis along the
        // velocity. For example, a velocity of (0, 5) gives 90 degrees, so the rotation is 0. A
        // zero velocity gives Atan2(0, 0) = 0, so the rotation is -90.
        float angle = Mathf.Atan2(_normalizedVelocity.y, _normalizedVelocity.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);

    }

    public void Stretch(Vector2 _power)
    {

        // Example: a dash of (10, -20) gives a power of 15, so x shrinks by 0.25 and y grows by
        // 0.25. The fixed 0.1 means even a zero dash stretches the sprite.
        float generalPower = (Mathf.Abs(_power.x) + Mathf.Abs(_power.y)) / 2;
        float newScaleX = _normalScale.x - (generalPower * 0.01f) - 0.1f;
        float newScaleY = _normalScale.y + (generalPower * 0.01f) + 0.1f;
        transform.localScale = new Vector3(newScaleX, newScaleY, 1);
        
    }

    public IEnumerator ResetScale()
    {
        // The loop runs only while both axes are still off normal. Each step moves 0.03 every 0.05
        // s and is clamped at normal. A 0.25 stretch takes 9 steps, about 0.45 s.
        while ((transform.localScale.x < _normalScale.x)&& (transform.localScale.y > _normalScale.y))
        {
            yield return new WaitForSeconds(0.05f);
            float _scaleX = transform.localScale.x + 0.03f;
            float _scaleY = transform.localScale.y - 0.03f;
            if (_scaleX >= _normalScale.x)
            {
                _scaleX = _normalScale.x;
            }
            if (_scaleY <= _normalScale.y)
            {
                _scaleY = _normalScale.y;
            }
            transform.localScale = new Vector3(_scaleX, _scaleY, 1);
        }
    }
}
