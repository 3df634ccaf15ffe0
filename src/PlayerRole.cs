/*
 * Drives the player's exit and the shared story state. Other scripts read the static state (0 to
 * 3), _end and _animator, and the _state methods set state while trading volume between the
 * camera's audio and the player's. When _end is set, Update walks the role right until it passes x
 * 5.8, then loads _scene, showing a ready ad first, and clears _end.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
public class PlayerRole : MonoBehaviour
{

    /// <summary>
    /// Static, so it outlives a scene load; move clears it as it loads the next scene.
    /// </summary>
    public static bool _end;

    public static Animator _animator;

    public string _scene;

    AudioSource _camera_audio;
    // Use this for initialization
    void Awake()
    {
        // state is static and keeps the previous scene's value, so each new scene starts back at
        // 0.
        state = 0;
    }
   void Start () {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        _animator = GetComponent<Animator>();
        _camera_audio = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }
    
	// Update is called once per frame
	void Update () {
        move();
    }
    public static int state=0;
    float role_speed = 2.5f;
    void move()
    {
        // Past x 5.8 every frame loads _scene; before that the role moves only while _end is set,
        // and state is held at 0.
        if(this.transform.position.x <= 5.8f)
        {
            if(_end)
            {
                state = 0;
                end();
            }
        }
        else
        {
            if(Advertisement.IsReady())
            {
                Advertisement.Show();
                SceneManager.LoadScene(_scene);
                _end = false;             
            }
            else
            {
                SceneManager.LoadScene(_scene);
                _end = false;
            }

        }
    }
    void end()
    {
        // At 2.5 units per second the pace does not depend on frame rate, e.g. 0.125 units for a
        // 50 ms frame.
        transform.position = new Vector3(role_speed*Time.deltaTime +transform.position.x,transform.position.y,transform.position.z);
    }
    void _state1(int num)
    {
        state = num;
        _camera_audio.volume = 1;
        GetComponent<AudioSource>().volume = 0;
        UiController.open_node("long_press");
        UiController.open_node("open_back");
    }
    void _state2(int num)
    {
        state = num;
        _camera_audio.volume = 0.45f;
        GetComponent<AudioSource>().volume = 1;
    }
    void _state3 (int num)
    {
        state = num;
        _camera_audio.volume = 0.78f;
        GetComponent<AudioSource>().volume = 0;
        UiController.close_node("long_press");
        UiController.close_node("open_back");
        UiController.close_node("back");
    }
}
