/*
 * A switch that a bullet of the matching element turns on, through a collision or a trigger;
 * ElementType.None never matches. Activate fires OnActivate, the effect and the AudioSource only
 * on the change from off to on, but it always restarts the countdown. When Duration is positive,
 * Update switches the switch off after that many seconds.
 */
using Sollevik.Core.UniqueID;
using UnityEngine;
using UnityEngine.Events;

public class Schalter : MonoBehaviour
{
    public UniqueId ID;

    public UnityEvent OnActivate;
    public UnityEvent OnDeactivate;

    public ParticleSystem effect;

    public bool State;

    public ElementType Type;

    public bool Permanent;

    /// <summary>
    /// At zero or below, including the default of -1, the switch stays on until Deactivate or
    /// SetState(false) is called.
    /// </summary>
    public float Duration = -1;
    private float timeLeft;

    // Start is called before the first frame update
    void Start()
    {

    }

    void Update()
    {
        if (State && Duration > 0f)
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft <= 0f)
            {
                Deactivate();
            }
        }
    }



        private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.GetComponent<BulletScript>())
        {
            if (Type == ElementType.None || Type != col.gameObject.GetComponent<BulletScript>().Type)
            {
                return;
            }

            Activate();
        }
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.GetComponent<BulletScript>())
        {
            if (Type == ElementType.None || Type != col.gameObject.GetComponent<BulletScript>().Type)
            {
                return;
            }
            Activate();
        }
    }

    public void Activate()
    {
        if (!State)
        {
            OnActivate.Invoke();
            if (effect)
            {
                effect.Play();
            }

            // Needs an AudioSource on the same object.
            GetComponent<AudioSource>().Play();
        }
        timeLeft = Duration;
        State = true;
    }

    public void Deactivate()
    {
        timeLeft = 0;
        // Invoked on every call, even when the switch is already off.
        OnDeactivate.Invoke();

        State = false;



      
    }

    public void SetState(bool state)
    {
        if(state)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }
}
