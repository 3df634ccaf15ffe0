/*
 * Runs the game's canvas. It fits the scaler to the screen shape, loads a comma-separated dialogue
 * table, and every frame hides the opening menu once play starts, shows and drives the dialogue
 * box in state 3, picks up clicked goods and reveals collected items. Dialogue rows are chosen by
 * u_move.CurrentUnitId and advanced by clicks until a row flagged "0". Picked goods are stored in
 * PlayerPrefs under the object's name, so the inventory under back/group lasts beyond the scene.
 * The static ui_transform is set in Awake, which must run before the static open_node and
 * close_node are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class UiController : MonoBehaviour {

   
	// Use this for initialization
    void Awake()
    {
        // Height over width at or above 0.5625 matches width, else height: 1080/1920 gives 0.5625
        // and matches width, while 1080/2340 gives about 0.46 and matches height.
        if ((float)Screen.currentResolution.height / Screen.currentResolution.width >= 0.5625f)
        {
            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
        else
        {
            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
        DescDataInit();
        ui_transform = GameObject.Find("Canvas").transform;
        _camera = GameObject.Find("Main Camera");
        if (SceneManager.GetActiveScene().name == "level0")
        {
            // In level0 the language key is reset to 1, the value role_say reads as the first pair
            // of columns.
            PlayerPrefs.SetInt("语言", 1);
        }
    }
	void Start () {
        
		
	}
	void Update () {
        hide_b();
		
	}
    void DescDataInit()
    {
        TextAsset file = Resources.Load("Text/story") as TextAsset;
        // Rows split on carriage returns, so with CRLF text each row after the first still begins
        // with a line feed; row 0 holds the column names.
        allitems = file.text.Split("\r"[0]);
        table = new string[allitems.Length][];
        for (int i = 0; i < allitems.Length; i++)
        {
            table[i] = allitems[i].Split(","[0]);
        }
    }

    
    string GetDataByIdAndName(int nId, string strName)
    {
        if (table.Length <= 0)
            return string.Empty;

        int row = table.Length;
        int col = table[0].Length;

        for (int i = 1; i < row; ++i)
        {
            // Matches that leading line feed, so id 12 looks for a first cell of "\n12"; the loop
            // skips row 0, the header.
            string id = string.Format("\n{0}", nId);
            if(table[i][0] == id)
            {
                for (int j = 0; j < col; ++j)
                {
                    // Column names come from the header row; an unknown id or column falls through
                    // to an empty string.
                    if (table[0][j] == strName)
                    {
                        return table[i][j];
                    }
                }
            }
        }
       
        return string.Empty;
    }
    public void long_down()
    {
        // A long press turns the role only in states 0 and 1 and never while it walks off; release
        // turns it back only from state 2.
        if (!PlayerRole._end) { 
            if(PlayerRole.state == 1 || PlayerRole.state == 0)
                PlayerRole._animator.SetTrigger("Turn_r");
        }
    }
    public void long_up()
    {
        if (!PlayerRole._end)
        {
            if (PlayerRole.state == 2)
                PlayerRole._animator.SetTrigger("Turn");
        }
    }
    public void CheckToggleIsTrue(bool istrue)
    {
        if (istrue)
        {
            PlayerPrefs.SetInt("语言", 1);
        }
        if (!istrue)
        {
            PlayerPrefs.SetInt("语言", 2);
        }
    }
    public void to_scene(string name)
    {
        SceneManager.LoadScene(name);
    }
    public void close_back(string node_name)
    {
        ui_transform.Find(node_name).gameObject.SetActive(false);
    }
    public void open_back(string node_name)
    {
        ui_transform.Find(node_name).gameObject.SetActive(true);
    }
    public static void close_node(string node_name)
    {
        ui_transform.Find(node_name).gameObject.SetActive(false);
    }
    public static void open_node(string node_name)
    {
        ui_transform.Find(node_name).gameObject.SetActive(true);
    }
    public void ShowWaitDevelopment()
    {
        ui_transform.Find("wait_deve").gameObject.SetActive(true);
        Invoke("hide_wait",1.5f);
    }
    void hide_wait()
    {
        ui_transform.Find("wait_deve").gameObject.SetActive(false);
    }
    void hide_b()
    {
        // Runs every frame; in level0 the language and story menus stay hidden from the first
        // non-zero state on.
        if (SceneManager.GetActiveScene().name == "level0" && PlayerRole.state != 0)
        {
            ui_transform.Find("language").gameObject.SetActive(false);
            ui_transform.Find("story").gameObject.SetActive(false);
        }
        press_display();
        grab();
        display();
    }

    static public bool loog;
    static public Transform ui_transform;
    GameObject _camera;
    void press_display()
    {
        if (PlayerRole.state == 3 )
        {
            ui_transform.Find("name").gameObject.SetActive(true);
            ui_transform.Find("say").gameObject.SetActive(true);
            // State 3 zooms in on the speakers at size 2 around (-2.2, -1.6); any other state
            // restores the full view of size 3.6 at the origin.
            _camera.transform.position = new Vector3(-2.2f, -1.6f, -10);
            _camera.GetComponent<Camera>().orthographicSize = 2;
            press();
        }
        else
        {
            ui_transform.Find("name").gameObject.SetActive(false);
            ui_transform.Find("say").gameObject.SetActive(false);
            _camera.transform.position = new Vector3(0,0, -10);
            _camera.GetComponent<Camera>().orthographicSize = 3.6f;
        }
    }
    int press_num;
    int say_id;
    string[][] table;
    string[] allitems;
    void role_say(int rs_id)
    {
        // A missing language key counts as 1; values other than 1 or 2 leave both texts as they
        // were.
        switch (PlayerPrefs.GetInt("语言",1))
        {
            case 1:
                ui_transform.Find("name").GetComponent<Text>().text = GetDataByIdAndName(rs_id,"角色名字");
                ui_transform.Find("say").GetComponent<Text>().text = GetDataByIdAndName(rs_id, "话语");
                break;
            case 2:
                ui_transform.Find("name").GetComponent<Text>().text = GetDataByIdAndName(rs_id, "英文名字");
                ui_transform.Find("say").GetComponent<Text>().text = GetDataByIdAndName(rs_id, "英文对话");
                break;
        }

    }
    bool _continue = true;
    void press()
    {
        // CurrentUnitId is the unit_ID of the last trigger a u_move object entered.
        say_id = u_move.CurrentUnitId;
        // While _continue is set, each frame shows that unit's row and resets press_num to it.
        if (_continue)
        {
            role_say(say_id);
            press_num = say_id;
        }
        if (Input.GetMouseButtonDown(0))
        {
            _continue = false;
            // A flag of "0" ends the talk: say_w plays and one second later _continue is set
            // again, so the unit's first row shows again. Any other flag, including the empty one
            // from a missing row, moves to the next id, e.g. 12 to 13.
            if (GetDataByIdAndName(press_num, "标记") == "0")
            {
                PlayerRole._animator.SetTrigger("say_w");
                Invoke("revise",1);
            }
            else
            {
                press_num ++;
                role_say(press_num);
            }
        }
    }
    void revise()
    {
        _continue = true;
    }
    void display()
    {
        // Only activates: a child stays shown once its name has a PlayerPrefs value of 1, as grab
        // sets.
        foreach(Transform dis_transform in ui_transform.Find("back/group"))
        {
            if(PlayerPrefs.GetInt(dis_transform.name, 0) == 1)
            {
                dis_transform.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 物品拾取
    /// </summary>
    void grab()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A 3D raycast, so goods need 3D colliders, and the hit object's name must match a
            // child under back/group.
            Ray _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit _raycast;
            
            if (Physics.Raycast(_ray, out _raycast))
            {
                GameObject _g = _raycast.collider.gameObject;
                if (_g.tag == "goods")
                {
                    StartCoroutine(del_grab(_g));
                    // No longer goods, so a second click while it fades starts no second fade.
                    _g.tag = "Untagged";
                    PlayerPrefs.SetInt(_g.name, 1);
                    ui_transform.Find("back/group").transform.Find(_g.name).gameObject.SetActive(true);
                }

            }

        }
    }
    IEnumerator del_grab(GameObject _g)
    {
        Color _c = _g.GetComponent<SpriteRenderer>().color;
        // Alpha drops by 0.02 every 0.03 seconds, about 50 steps or 1.5 seconds, before the object
        // is destroyed.
        for (float f = 1f; f >= 0; f -= 0.02f)//设置不透明度
        {
            _c.a = f;
            _g.GetComponent<SpriteRenderer>().color = _c;
            yield return new WaitForSeconds(0.03f);
        }
        Destroy(_g);
        StopCoroutine(del_grab(_g));
    }
}
