/*
 * Scrolls a background layer left in state 2 only, at a speed chosen by layer, until its x reaches
 * that layer's limit. Layer 2 from x 0 at 0.36 units per second reaches -51.2 after about 142
 * seconds; a layer other than 1 to 3 keeps speed 0 and never moves.
 */
using UnityEngine;

public class s_move : MonoBehaviour {
    public int layer;
    float speed;
    float x;

    float speed1 = -0.045f;
    /// <summary>
    /// Copied into speed in Start, so later changes to these statics reach only layers that start
    /// afterward.
    /// </summary>
    public static float speed2 = -0.36f;
    public static float speed3 = -0.96f;
    float x1 = -6.4f;
    float x2 = -51.2f;
    float x3 = -666;
	void Start () {
		switch(layer)
        {
            case 1:
                speed = speed1;
                x = x1;
                break;
            case 2:
                speed = speed2;
                x = x2;
                break;
            case 3:
                speed = speed3;
                x = x3;
                break;
        }
	}
	
	// Update is called once per frame
	void Update () {
        _move();
    }
    void _move()
    {
        if(PlayerRole.state == 2)
        {
            if(this.transform.position.x > x)
                transform.position = new Vector3(speed * Time.deltaTime + transform.position.x, transform.position.y, transform.position.z);
        }
    }
}
