/*
 * While the white ball is running, pushes this body toward it with a force that grows with
 * distance, at random gaps, resting longer after every eleventh push and checking every 2 seconds
 * while the white ball is still.
 */
using System.Collections;
using UnityEngine;

public class BlueAct : MonoBehaviour
{
    public BilleAct scBlanche;
    public float power = 0.4f;

    void OnEnable()
    {
        StartCoroutine("ChaseWhite");
    }

    void OnDisable()
    {
        StopCoroutine("ChaseWhite");
    }

    IEnumerator ChaseWhite()
    {
        int n = 0;
        // Gaps are divided by the absolute power clamped to 0.1–3, so power 0.4 makes them 2.5
        // times longer.
        float apower = Mathf.Clamp(Mathf.Abs(power), 0.1f, 3f);
        while (true)
        {
            while (!scBlanche.isRunning)
            {
                yield return new WaitForSeconds(2);
            }

            GetComponent<Rigidbody2D>().AddForce((scBlanche.transform.position - transform.position) * 7 * power);

            yield return new WaitForSeconds(Utils.Rand(0.2f, 0.5f) / apower);
            n++;
            if (n > 10)
            {
                yield return new WaitForSeconds(Utils.Rand(1f, 3.5f));
                n = 0;
            }
        }
    }
}
