/*
 * Knocks an obstacle away from its parent when the player touches it. The trigger records the
 * start point and a push rate, and Update then slides the obstacle outward at its saved local
 * height and spins it. Re-enabling the object restores its saved local position and rotation, and
 * pause events only freeze the motion.
 */
using UnityEngine;

public class MovingObstacle : MonoBehaviour {

    Vector3 rotationSpeed = new Vector3(0,3,0);

    Vector3 initialPosition;
    Quaternion initialRotation;

    bool moving;

    bool paused;

    Vector3 startPos;
    float pushRate;

    void Awake()
    {
        initialPosition = transform.localPosition;
        initialRotation = transform.rotation;

        GetComponent<Collider>().isTrigger = true;
    }

    void OnEnable()
    {
        transform.localPosition = initialPosition;
        transform.rotation = initialRotation;
        transform.gameObject.SetActive(true);
        moving = false;

        EventManager.StartListening("Pause", Pause);
        EventManager.StartListening("UnPause", UnPause);
    }

    void OnDisable()
    {
        EventManager.StopListening("Pause", Pause);
        EventManager.StopListening("UnPause", UnPause);
    }

    void Pause()
    {
        paused = true;
    }

    void UnPause()
    {
        paused = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            
            moving = true;

            startPos = transform.position;

            // An obstacle closer to the parent than the player gets a lower rate, e.g. 2 / 4 × 50
            // = 25, which is also used as the roll speed.
            pushRate = (Vector3.Distance(transform.position, transform.parent.position) / Vector3.Distance(other.transform.position , transform.parent.position))  * 50;

            rotationSpeed.z = -pushRate;

        }
    }

    void Update()
    {
        if (moving && !paused)
        {
            // Moves along the direction from the parent to the start point, scaled by player speed
            // and push rate.
            transform.position += (startPos - transform.parent.position).normalized * GameController.instance.PlayerSpeed * Time.deltaTime * pushRate;
            transform.localPosition = new Vector3(transform.localPosition.x, initialPosition.y, transform.localPosition.z);

            // For example, the y spin of 3 turns 150 degrees per second.
            transform.Rotate(rotationSpeed * Time.deltaTime * 50);
        }
    }
}
