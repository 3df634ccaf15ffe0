/*
 * Moves a story unit along x at m_speed only in states 1 and 2 and destroys it once its x leaves
 * the range -15 to 160. Entering a trigger publishes its unit_ID as the dialogue row UiController
 * shows. When the role touches it in state 2, a passerby starts the say animation, and a next unit
 * sets PlayerRole._end, which starts the scene change.
 */
using UnityEngine;

public class u_move : MonoBehaviour {
    public float m_speed;
    public int unit_ID;
    public static int CurrentUnitId;
    float _x1 = -15;
    float _x2 = 160;
    // Update is called once per frame
    void Update () {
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
            case 1:
                Speed = m_speed;
                break;
            case 2:
                Speed = m_speed;
                break;
        }
        transform.position = new Vector3(Speed * Time.deltaTime + transform.position.x, transform.position.y, transform.position.z);
    }
    private void OnTriggerEnter(Collider collision)
    {
        // Set before the tag check, so any collider entering updates the id.
        CurrentUnitId = unit_ID;
        if (collision.tag == "role" && PlayerRole.state==2)
        {
            switch (gameObject.tag)
            {
                case "passerby":
                    PlayerRole._animator.SetTrigger("say");
                    break;
                case "next":
                    PlayerRole._end = true;
                    break;
            }
        }
    }
    void _del(int num)
    {
        // Only a value of 1 destroys the unit.
        if(num == 1)
        {
            Destroy(this.gameObject);
        }
    }
}
