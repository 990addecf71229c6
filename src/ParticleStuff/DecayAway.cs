/*
 * After a random delay between Timemin and Timemax seconds, detaches child particles. It then
 * either drives the object's GameobjectData health far below zero so that component's own death
 * handling runs, or destroys the object when it has none.
 */
using UnityEngine;

public class DecayAway : MonoBehaviour
{
    public float Timemin = 3;
    public float Timemax = 5;
    // Start is called before the first frame update
    void Start()
    {
        float time = Random.Range(Timemin, Timemax);
        Invoke("Decay", time);
    }

    void Decay() {

        var particleDetachers =  GetComponentsInChildren<ParticleDetacher>();
        foreach(var detacher in particleDetachers)
        {
            detacher.DetachParticles();
        }

        //Destroy data;
        if (GetComponent<GameobjectData>())
        {
            GetComponent<GameobjectData>().Health = -99999;
            return;
        }

        Destroy(gameObject);
    }

}
