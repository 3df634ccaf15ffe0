/*
 * Moves a spawned object along x at su_speed in each state from 0 to 3 and destroys it once its x
 * leaves the range -15 to 15. unit_produce reads StartX, mix_y and max_y from the new instance to
 * place it.
 */
using UnityEngine;

public class su_move : MonoBehaviour {
    public float su_speed;
    public float StartX;
    public float mix_y;
    public float max_y;
    float _x1 = -15;
    float _x2 = 15;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // World x is taken as local x plus the parent's x, so the object needs a parent, which
        // unit_produce sets.
        if (transform.localPosition.x + transform.parent.transform.position.x > _x1)
        {
            if (transform.localPosition.x + transform.parent.transform.position.x < _x2)
                move();
            else
                Destroy(this.gameObject);
        }
        else
            Destroy(this.gameObject);
	}
    void move()
    {
        float Speed = 0;
        switch (PlayerRole.state)
        {
            case 0:
                Speed = su_speed;
                break;
            case 1:
                Speed = su_speed;
                break;
            case 2:
                Speed = su_speed;
                break;
            case 3:
                Speed = su_speed;
                break;
        }
            transform.position = new Vector3(Speed * Time.deltaTime + transform.position.x, transform.position.y, transform.position.z);
    }
}
