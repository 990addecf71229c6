/*
 * A shrine the player can light and then rest at. The trigger callbacks track whether the player
 * is in range, and Update shows a HUD prompt and reacts to the Aktion button. Resting saves
 * through SaveSystem, starts the object's EventSequence, and moves and heals the player. After
 * that, someoneresting blocks further prompts until a collider leaves the trigger.
 */
using Sollevik.Utility;
using UnityEngine;
using Sollevik.Core.UniqueID;


public class SavePoint : MonoBehaviour
{
    HUD HUD;

    public UniqueId ID;


    public bool entfacht;


    bool someoneresting;

    bool inrange;
    bool ActionPressed;

    // Start is called before the first frame update
    void Start()
    {
       
        HUD = HUD.GetSingleton;
        // Marks each shrine lit at start, so the lighting branch in Update only runs once entfacht
        // has been set false again.
        entfacht = true;

    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.GetComponent<Player>() != null)
        {
            inrange = true;
        }
    }
   


    public void rasten(GameObject rastende)
    {
        // Takes the shrine's x, y and rotation but keeps the player's own z; the health refill
        // needs a GameobjectData among the player's children.
        rastende.transform.position = new Vector3(transform.position.x, transform.position.y, rastende.transform.position.z);
        rastende.transform.rotation = transform.rotation;
        rastende.GetComponentInChildren<GameobjectData>().Health = rastende.GetComponentInChildren<GameobjectData>().MaxHealth;
       
        
    }

    /// <summary>
    /// There is no Player check here, so any collider leaving the trigger clears the prompt and
    /// both flags.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        HUD.Info = "";
        inrange = false;
        someoneresting = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!HUD) HUD = HUD.GetSingleton;

        if (!inrange)
        {
            
            return;
        }
        if (someoneresting)
            return;

        // Lighting and saving sit in an if/else, so the same press that lights the shrine cannot
        // also save.
        if (Input.GetButtonDown("Aktion") && !entfacht)
        {
            entfacht = true;
            gameObject.GetComponentInChildren<lighteffects>().Activate();
            HUD.Info = "";
        }
        else
        {
            if (entfacht)
            {
                HUD.Info = "Am Seelenschrein rasten?(F)";
                if (Input.GetButtonDown("Aktion"))
                {
                    SaveSystem.getSingleton._Save(this);

                    GetComponent<EventSequence>()._Startsequence();

                   
                   
                    someoneresting = true;
                    HUD.Info = "";
                    rasten(Player._Current);
                }
                
            }
            else
            {
                HUD.Info = "Seelenschrein entfachen?";
            }
        }
    }


    public void Activate()
    {
        gameObject.GetComponentInChildren<lighteffects>().Activate();
        GetComponentInChildren<ParticleSystem>().Play();
        entfacht = true;
    }

    public void ForceSave()
    {
        SaveSystem.getSingleton._Save(this);
    }
}
