/*
 * Plays the player's particle effects from "player" pool events and from collisions. A dash plays
 * one effect, and the die flag starts or stops both death effects. A collision with anything not
 * tagged Death publishes the impact speed and plays the touch effect, plus a wave effect on hard
 * hits.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

public class PlayerFX : MonoBehaviour
{

    public ParticleSystem _particleDeath;
    public ParticleSystem _particleDeath2;
    public ParticleSystem _particleQuitSlowmo;
    public ParticleSystem _particleWave;
    public ParticleSystem _particleTouch;

    // Use this for initialization
    void Start ()
	{
	    // The subscriptions are tied to this object and end when it is destroyed.
	    EventListenerCenter.GetPool("player").SubscribeUntilDestroy<Vector2>("dash", gameObject, (Vector2 _dashVector) =>
	    {
            _particleQuitSlowmo.Play();
        });
	    EventListenerCenter.GetPool("player").SubscribeUntilDestroy<bool>("die", gameObject, (bool _playerIsDie) =>
	    {
	        if (_playerIsDie)
	        {
                _particleDeath.Play();
                _particleDeath2.Play();
	        }
	        else
	        {
	            _particleDeath.Stop();
	            _particleDeath2.Stop();
            }
	    });
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.gameObject.CompareTag("Death"))
        {
            // The speed is sent as "collide" on every qualifying hit.
            EventListenerCenter.GetPool("player").SetValueAndForceNotify("collide", gameObject.GetComponent<Rigidbody2D>().velocity.magnitude);
            // The threshold is strict: a speed of 16 plays the wave, but 15 does not.
            if (gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > 15)
            {
                _particleWave.Play();
            }
            _particleTouch.Play();
        }
    }
}
