/*
 * Spawns scenery or character prefabs for one spawner. Start maps _unit to a prefab name prefix
 * and a variant count. On every fifth frame once next_time has passed, Update instantiates a
 * random variant and schedules the next one after a random wait chosen by _unit. Each instance is
 * placed from its own su_move settings, at StartX and a random height between mix_y and max_y,
 * under this object.
 */
using UnityEngine;

public class unit_produce : MonoBehaviour {
    public int _unit;
    float Spacetime;
    string _prefab;
    int prefab_num;
    float next_time;
    // Use this for initialization
    void Start () {
        // Each case names prefabs under Resources/Frefab, e.g. _unit 3 gives scene3_1 to scene3_7,
        // while 101 gives only role1_1.
        switch (_unit)
        {
            case 0:
                _prefab = "scene0_";
                prefab_num = 2;
                break;
            case 1:
                _prefab = "scene1_";
                prefab_num = 4;
                break;
            case 2:
                _prefab = "scene2_";
                prefab_num = 6;
                break;
            case 3:
                _prefab = "scene3_";
                prefab_num = 7;
                break;
            case 4:
                _prefab = "scene4_";
                prefab_num = 3;
                break;
            case 5:
                _prefab = "scene5_";
                prefab_num = 7;
                break;
            case 6:
                _prefab = "scene6_";
                prefab_num = 2;
                break;
            case 7:
                _prefab = "scene7_";
                prefab_num = 2;
                break;
            case 101:
                _prefab = "role1_";
                prefab_num = 1;
                break;
        }
    }
    // Update is called once per frame
    void Update () {
        // next_time starts at 0, so the first spawn comes on the first fifth frame; checking only
        // every fifth frame can delay a spawn by up to four frames.
        if (Time.frameCount % 5 == 0 && Time.time > next_time)
        {
            // States 0 to 3 all spawn; any other state skips the spawn but still gets a new wait.
            switch (PlayerRole.state)
            {
                case 0:
                    _produce();
                    break;
                case 1:
                    _produce();
                    break;
                case 2:
                    _produce();
                    break;
                case 3:
                    _produce();
                    break;
            }
            _time();
            next_time = Time.time + Spacetime;
        }
    }

    void _produce()
    {
        // The int Range leaves out its upper bound, so +1 makes it 1 to prefab_num, e.g. scene2_1
        // to scene2_6.
        int i = Random.Range(1, prefab_num + 1);
        GameObject unit_prefab = Instantiate(Resources.Load<GameObject>("Frefab/" + _prefab + i));
        // The new instance must carry su_move, which supplies its height range and its start x.
        float mix_y = unit_prefab.GetComponent<su_move>().mix_y;
        float max_y = unit_prefab.GetComponent<su_move>().max_y;
        float _posy = Random.Range(mix_y, max_y);
        float _posx = unit_prefab.GetComponent<su_move>().StartX;
        // Parenting keeps the world transform; scale and rotation are then reset and the world
        // position set, so the parent's offset does not shift the spawn point.
        unit_prefab.transform.SetParent(this.transform,true);
        unit_prefab.transform.localScale = Vector3.one;
        unit_prefab.transform.position = new Vector3(_posx,_posy,unit_prefab.transform.position.z);
        unit_prefab.transform.localRotation = Quaternion.identity;
    }
    void _time()
    {
        switch(_unit)
        {
            case 0:
                // Float Range includes both ends, so _unit 0 waits 18 to 24 seconds, about 21 on
                // average.
                Spacetime = Random.Range(18f, 24f);
                break;
            case 1:
                Spacetime = Random.Range(18f, 26f);
                break;
            case 2:
                Spacetime = Random.Range(17f, 24f);
                break;
            case 3:
                Spacetime = Random.Range(16f, 22f);
                break;
            case 4:
                Spacetime = Random.Range(22f, 26f);
                break;
            case 5:
                Spacetime = Random.Range(18f, 25f);
                break;
            case 6:
                Spacetime = Random.Range(17f, 22f);
                break;
            case 7:
                Spacetime = Random.Range(15f, 18f);
                break;
            case 101:
                Spacetime = Random.Range(12f, 15f);
                break;
        }
    }
}
