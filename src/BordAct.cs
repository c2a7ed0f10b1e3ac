/*
 * Places a trigger 20 units past one screen edge and wraps any white, red or orange ball that
 * crosses it to just inside the opposite edge, mirroring its other coordinate, then fires
 * OnTouchBord and may grant the "glitch" achievement.
 */
using UnityEngine;
using System;

public enum Cotes { top, left, bottom, right, alpha }

public class BordAct : MonoBehaviour
{
    public Cotes cote;
    Vector3 ori;
    Vector3 sens = Vector3.zero;
    public Action OnTouchBord;

    void Awake()
    {
        float tx = 0f;
        float ty = 0f;

        switch (cote)
        {
            case Cotes.top:
                tx = 0.5f;
                ty = 1;
                sens = Vector3.up;
                break;
            case Cotes.bottom:
                tx = 0.5f;
                ty = 0f;
                sens = Vector3.down;
                break;
            case Cotes.left:
                tx = 0f;
                ty = 0.5f;
                sens = Vector3.left;
                break;
            case Cotes.right:
                tx = 1;
                ty = 0.5f;
                sens = Vector3.right;
                break;
        }

        // ori is the middle of the chosen edge at depth 10; alpha leaves ori at the bottom-left
        // corner with no outward offset.
        ori = Camera.main.ViewportToWorldPoint(new Vector3(tx, ty, 10f));
        transform.position = ori + sens * 20;
    }

    void Start() { }

    void Update() { }

    void OnTriggerEnter2D(Collider2D col)
    {
        Transform t = col.transform;

        switch (col.tag)
        {
            case "blanche":
            case "rouge":
            case "orange":
                switch (cote)
                {
                    case Cotes.top:
                    case Cotes.bottom:
                        // A top edge at y = 5 sends a ball to y = -4.8; left and right use 0.9
                        // instead of 0.96.
                        t.position = new Vector3(-t.position.x, -ori.y * 0.96f, 0);
                        break;
                    case Cotes.left:
                    case Cotes.right:
                        t.position = new Vector3(-ori.x * 0.9f, -t.position.y, 0);
                        break;
                }

                if (OnTouchBord != null) OnTouchBord();

                // The achievement counts only while the table's amplitude is below 0.7.
                if (TableGenerator.diff.amplitude < 0.7f)
                {
                    SocialAct.diff.AddAchieve("glitch", 100d);
                }
                break;
        }
    }
}
