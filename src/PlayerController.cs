/*
 * Drives the player body from finger events. A down starts an aim, each hold publishes the pull
 * through the setDashVector event, and an up dashes with the last pull. Dashes, wins, deaths and
 * stage changes are sent out through the "player" event pool, and slow-motion seconds and bounces
 * are counted in UserDataSaver. Init must run before any input, because it fetches the Rigidbody2D
 * that Dash and Freeze use.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

/// <summary>
/// The player: aims while a finger is down (slow motion once a level runs), dashes opposite to the
/// pull on release, bounces on walls, dies on "Death" objects and wins a stage on the "Finish" trigger.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private MyTimeManager _timeManager;
    [SerializeField] private float _dashPower = 5f;
    /// <summary>
    /// Example: a pull of (6, 8) times 5 is (30, 40), speed 50, so it is scaled to (15, 20) at
    /// speed 25; a pull of (3, 4) reaches exactly 25 and is kept.
    /// </summary>
    [SerializeField] private float _maxDashSpeed = 25f;

    /// <summary>
    /// Set by the first dash of a stage and cleared by StartStage; aiming brings slow motion only
    /// while it is true.
    /// </summary>
    [HideInInspector] public bool IsRuningLevel;
    [HideInInspector] public bool HaveWin;
    [HideInInspector] public bool IsDie;
    [HideInInspector] public float TotalSlowmoDuration;
    [HideInInspector] public float TotalNbBounce;

    private Rigidbody2D _rb;
    private Vector3 _startPosition;
    private Vector3 _lastDashPosition;
    private Vector2 _fingerDownPosition;
    private Vector2 _dashVector;
    private bool _isAiming;
    private bool _isSlowmo;
    private readonly ListenerRef _listenerRef = new ListenerRef();

    public void Init()
    {
        _rb = GetComponent<Rigidbody2D>();
        _startPosition = transform.position;
        _lastDashPosition = _startPosition;
        TotalSlowmoDuration = UserDataSaver.GetInt("totalSlowmoDuration", 0);
        TotalNbBounce = UserDataSaver.GetInt("totalNbBounce", 0);

        EventListenerCenter.GetPool("finger").SubscribeUntilDestroy<Vector2>("down", gameObject, Aim);
        EventListenerCenter.GetPool("finger").SubscribeUntilDestroy<Vector2>("hold", gameObject, pos =>
        {
            // The pull points from the finger back to the down point: down (100, 100) and finger
            // (40, 20) give (60, 80), so the dash goes opposite to the drag.
            if (_isAiming) EventDispatcher.Trigger("setDashVector", _fingerDownPosition - pos);
        });
        EventListenerCenter.GetPool("finger").SubscribeUntilDestroy<Vector2>("up", gameObject, Release);
        // The last aimed pull is the one the release dashes with.
        EventDispatcher.Listen<Vector2>(_listenerRef, "setDashVector", vector => _dashVector = vector);
    }

    private void Update()
    {
        // Unscaled time, so slow motion does not shrink the seconds counted.
        if (_isSlowmo) TotalSlowmoDuration += Time.unscaledDeltaTime;
    }

    private void Aim(Vector2 pos)
    {
        if (IsDie || HaveWin) return;
        _isAiming = true;
        _fingerDownPosition = pos;
        // Cleared so that a tap without any hold has a zero pull and is cancelled on release.
        _dashVector = Vector2.zero;
        if (IsRuningLevel)
        {
            _isSlowmo = true;
            _timeManager.StartSlowmotion();
        }
    }

    private void Release(Vector2 pos)
    {
        if (!_isAiming) return;
        _isAiming = false;
        StopSlowmo();
        // Pulls of one unit or less are cancelled aims, as they do not start a stage either.
        if (_dashVector.magnitude <= 1f) return;
        Dash(_dashVector);
    }

    private void Dash(Vector2 pull)
    {
        Vector2 velocity = pull * _dashPower;
        if (velocity.magnitude > _maxDashSpeed) velocity = velocity.normalized * _maxDashSpeed;
        // Remembered for Revive, which puts the player back where this dash started.
        _lastDashPosition = transform.position;
        _rb.isKinematic = false;
        _rb.velocity = velocity;
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("dash", velocity);
        if (!IsRuningLevel)
        {
            IsRuningLevel = true;
            EventListenerCenter.GetPool("player").SetValueAndForceNotify("isRunningLevel", true);
        }
    }

    private void StopSlowmo()
    {
        if (!_isSlowmo) return;
        _isSlowmo = false;
        _timeManager.StartNormalTime();
        // The cast drops the fraction: 2.7 seconds saves 2, and the next Init reloads that 2.
        UserDataSaver.SetInt("totalSlowmoDuration", (int)TotalSlowmoDuration);
    }

    private void Freeze(Vector3 position)
    {
        _isAiming = false;
        StopSlowmo();
        transform.position = position;
        _rb.velocity = Vector2.zero;
        _rb.isKinematic = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (IsDie || HaveWin) return;
        if (collision.gameObject.CompareTag("Death"))
        {
            SetIsDie(true);
            return;
        }
        TotalNbBounce++;
        UserDataSaver.SetInt("totalNbBounce", (int)TotalNbBounce);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (IsDie || HaveWin || !other.gameObject.CompareTag("Finish")) return;
        HaveWin = true;
        Freeze(transform.position);
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("haveWin", true);
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("finish", true);
    }

    public void SetIsDie(bool isDie)
    {
        // The same value sends no event, so StartStage only sends die false when the player was
        // dead.
        if (IsDie == isDie) return;
        IsDie = isDie;
        if (isDie) Freeze(transform.position);
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("die", isDie);
    }

    public void StartStage()
    {
        Freeze(_startPosition);
        _lastDashPosition = _startPosition;
        HaveWin = false;
        SetIsDie(false);
        IsRuningLevel = false;
        EventListenerCenter.GetPool("player").SetValueAndForceNotify("isRunningLevel", false);
    }

    public void Revive()
    {
        // IsRuningLevel stays true, so the next aim after a revive starts slow motion at once.
        Freeze(_lastDashPosition);
        SetIsDie(false);
    }
}
