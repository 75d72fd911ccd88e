/*
 * Moves the object back and forth along x or y around the position it had at Start, reversing once
 * it passes moveDistance on either side.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour
{
    private Vector3 startingPos;

    public float moveDistance = 1.0f;
    public float speed = 0.5f;
    private int direction = 1;

    public bool horizontal_movement = true;

    void Start()
    {
        startingPos = gameObject.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 moveAmountV3 = transform.position;
        float startpos = horizontal_movement ? startingPos.x : startingPos.y;
        float currenty = horizontal_movement ? gameObject.transform.position.x : gameObject.transform.position.y;

        // Example: with a start x of 2, a distance of 1 and a speed of 0.5, it drifts right until
        // x passes 3, then left until x drops below 1. z is set to 0 every frame.
        float moveAmount = currenty + Time.deltaTime * speed * direction;

        Vector3 newpos = horizontal_movement ? new Vector3(moveAmount, moveAmountV3.y, 0) : new Vector3(moveAmountV3.x, moveAmount, 0);

        gameObject.transform.position = newpos;

        if (direction == 1 && moveAmount > startpos + moveDistance)
        {
            direction = -1;
        }
        else if (direction == -1 && moveAmount < startpos - moveDistance)
        {
            direction = 1;
        }
    }
}
