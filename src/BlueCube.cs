/*
 * Switches one cube's animation through the Animator integer AnimState, drawing it at sorting
 * order 2 while it is dragged and at 1 once it is placed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BlueCube : MonoBehaviour
{
    private Animator anim;
    private AnimatorStateInfo info;
    private SpriteRenderer render;
    
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }
    public void MovingState()
    {
        
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 2;
        anim.SetInteger("AnimState", 2);
    }

    public void PlacedState()
    {
        anim.SetInteger("AnimState", 3);
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1;
    }

    public void ClearMyself()
    {
        anim.SetInteger("AnimState", 4);
        // The object is removed 0.5 seconds after the clear animation state is set.
        Destroy(gameObject,0.5f);
    }

    public void Twinkle()
    {
        // GameLogic's drop preview calls Twinkle and QuitTwinkle on placed cubes in lines that a
        // drop would complete.
        anim.SetInteger("AnimState", 5);
    }

    public void QuitTwinkle()
    {
        anim.SetInteger("AnimState", 6);
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
