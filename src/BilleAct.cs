/*
 * Drives one ball on the table: it keeps its position saved under its tag plus the current mode,
 * applies shot forces, notices when it has come to rest and tells ScoreAct, and reacts to cushions
 * (tags "bande" and "centre") and other balls with sound, particles, camera shake and scoring
 * checks. The ball with isBlanche publishes itself in the static diffB, which other balls read to
 * learn whether the white ball is moving. Run starts motion and Update ends it; Reset then plays
 * halo animations and may slide the ball to forceRepos first. Effect adds a curving side force
 * with trailing sprites for up to 1.5 seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class BilleAct : MonoBehaviour
{
    public bool isBlanche;
    public bool isRunning;
    CircleCollider2D circle;
    float radius;
    public Transform shape;
    public AudioClip bande;
    public AudioClip contact;
    public ParticleSystem impact;
    public LayerMask bandemask;
    public LayerMask billemask;
    Vector3 lastpos;
    public float lastvelo;
    public float acc;
    public Color oriCol;
    /// <summary>
    /// wrongPos counts stay callbacks against "bande" and wrongPos2 against "centre";
    /// overallWrongPos counts push-outs and is cleared by Reset and after each teleport.
    /// </summary>
    int wrongPos;
    int wrongPos2;
    int overallWrongPos;
    /// <summary>
    /// Set in Awake by whichever instance has isBlanche, so with several such instances the last
    /// one to wake wins.
    /// </summary>
    public static BilleAct diffB;
    public SpriteRenderer point;
    public SpriteRenderer[] traine;
    public Transform around;
    public Transform choc;
    /// <summary>
    /// When non-zero, the Reset animations slide the ball to this point with its collider off
    /// before it may be played again.
    /// </summary>
    public Vector3 forceRepos = Vector3.zero;
    /// <summary>
    /// Shared buffer for the non-alloc overlap queries, so each query reports at most three
    /// colliders.
    /// </summary>
    Collider2D[] colliders = new Collider2D[3];
    RaycastHit2D[] hits = new RaycastHit2D[3];
    /// <summary>
    /// When assigned, this replaces the cushion sound and is invoked only while
    /// ScoreAct.diff.isRunning.
    /// </summary>
    public Action OnHitBande;

    void Awake()
    {
        if (isBlanche) diffB = this;
        circle = GetComponent<CircleCollider2D>();
        radius = circle.radius;
    }

    void Start()
    {
        lastpos = transform.position;
        // The key is the tag followed by the mode number, so tag "rouge" in mode 1 reads "rouge1";
        // without a saved key the scene position is kept.
        if (PlayerPrefs.HasKey(tag + ScoreAct.diff.mode))
        {
            transform.position = DataStore.Load<Vector3>(tag + ScoreAct.diff.mode);
        }
        // Saving stores the position at once and then every 19 seconds; OnApplicationQuit adds a
        // final save.
        StartCoroutine("Saving");

        // seuil is compared with squared speed, so 10 means a speed of about 3.16 in mode 2 and
        // 0.07 about 0.26 elsewhere.
        seuil = ScoreAct.diff.mode == 2 ? 10f : 0.07f;
        size = ControllerAct.diff.size;
    }

    IEnumerator Saving()
    {
        while (true)
        {
            DataStore.Save(tag + ScoreAct.diff.mode, transform.position);
            yield return new WaitForSeconds(19f);
        }
    }

    void OnApplicationQuit()
    {
        DataStore.Save(tag + ScoreAct.diff.mode, transform.position);
    }

    /// <summary>
    /// Returns the change in squared speed since the last Update; a positive value means the ball
    /// is speeding up, which TestOverlapBlanche treats as having just been struck when it exceeds
    /// 1.
    /// </summary>
    public float GetAcc()
    {
        float vit = Vector2.SqrMagnitude(GetComponent<Rigidbody2D>().velocity);
        return vit - lastvelo;
    }

    void Update()
    {
        float vit = Vector2.SqrMagnitude(GetComponent<Rigidbody2D>().velocity);
        // Requiring the squared speed to be falling keeps a freshly shot ball running: in the
        // frame after Run, the speed can still be 0 with lastvelo 0, and 0 < 0 fails.
        if (isRunning && vit < seuil && vit < lastvelo)
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ScoreAct.diff.CheckStop(transform.tag);
            isRunning = false;
        }
        // lastvelo holds squared speed, which Impact, Effect and PosTraine all use as their speed
        // input.
        lastvelo = vit;
    }

    public void LargeColli(float time)
    {
        StartCoroutine("DoLargeColli", time);
    }

    IEnumerator DoLargeColli(float time)
    {
        float t = 0;
        // pos is the unit vector at right angles to the ball's direction from the origin; a ball
        // at (10,0) probes (10,1) and (10,-1), and if both touch a cushion it is wedged and is
        // pulled 2 units toward the origin.
        float maxt = time - 0.04f;
        while (t < maxt)
        {
            Vector3 norm = transform.position.normalized;
            Vector3 pos = (Quaternion.AngleAxis(90, Vector3.forward) * norm);
            if (Physics2D.OverlapCircle(transform.position + pos, 0.2f, bandemask) != null && Physics2D.OverlapCircle(transform.position - pos, 0.2f, bandemask) != null)
            {
                transform.position = transform.position - norm * 2;
            }
            t += Time.deltaTime;
            yield return 0;
        }
    }

    public void Reset()
    {
        // Cleared before the active check so the next Effect call always starts a fresh spin.
        hasEffect = false;
        // Coroutines cannot be started on an inactive object, so an inactive ball only drops its
        // spin state.
        if (!gameObject.activeSelf) return;
        overallWrongPos = 0;
        if (isBlanche)
        {
            StartCoroutine("DoAroundBlanche");
        }
        else
        {
            point.enabled = false;
            StartCoroutine("DoAround");
        }
    }

    public void InfiniteAround()
    {
        StartCoroutine("DoInfiniteAround");
    }

    public void StopInfiniteAround()
    {
        StopCoroutine("DoInfiniteAround");
    }

    IEnumerator DoInfiniteAround()
    {
        while (true)
        {
            yield return StartCoroutine("DoHalo");
        }
    }

    IEnumerator DoAround()
    {
        // Order matters: optional slide to forceRepos, then the ball is marked stopped, then after
        // 0.5 s a halo shrinks around it.
        yield return new WaitForSeconds(0.1f);

        if (forceRepos != Vector3.zero)
        {
            StopInfiniteAround();
            yield return StartCoroutine("ReposBille");
        }

        isRunning = false;

        yield return new WaitForSeconds(0.5f);

        StartCoroutine("DoHalo");
    }

    IEnumerator DoHalo()
    {
        float t = 0;
        Vector3 dest = new Vector3(0.1f, 0.1f, 1f);
        around.localScale = Vector3.one;
        around.GetComponent<Renderer>().enabled = true;

        yield return new WaitForSeconds(0.1f);

        while (t < 0.5f)
        {
            // Lerping from the current scale with a growing factor eases the motion; t reaches 0.5
            // after 0.25 s, so the halo ends near but not exactly at 0.1.
            around.localScale = Vector3.Lerp(around.localScale, dest, t);
            t += Time.deltaTime * 2;
            yield return 0;
        }

        around.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Opposite of DoHalo: the white ball's halo grows from 0.1 toward full size while any
    /// repositioning finishes.
    /// </summary>
    IEnumerator DoAroundBlanche()
    {
        float t = 0;
        Vector3 dest = Vector3.one;
        around.localScale = new Vector3(0.1f, 0.1f, 1f);
        around.GetComponent<Renderer>().enabled = true;

        yield return 0;

        if (forceRepos != Vector3.zero)
        {
            yield return StartCoroutine("ReposBille");
        }

        isRunning = false;

        while (t < 0.5f)
        {
            around.localScale = Vector3.Lerp(around.localScale, dest, t);
            t += Time.deltaTime * 2;
            yield return 0;
        }

        yield return new WaitForSeconds(0.2f);

        around.GetComponent<Renderer>().enabled = false;
    }

    IEnumerator ReposBille()
    {
        // The collider stays off while sliding so the ball does not shove others on its way; Run
        // stops this coroutine and re-enables it.
        circle.enabled = false;
        float t = 0;
        while (t < 1)
        {
            transform.position = Vector3.Lerp(transform.position, forceRepos, t);
            t += Time.deltaTime * 2;
            yield return 0;
        }
        // The eased lerp never lands exactly, so the final position is set outright once t reaches
        // 1 after 0.5 s.
        transform.position = forceRepos;
        yield return new WaitForSeconds(0.2f);
        circle.enabled = true;
    }

    public void Activate()
    {
        point.enabled = true;
        isRunning = true;
        StartCoroutine("DoChoc");
    }

    IEnumerator DoChoc()
    {
        float t = 0;
        choc.localScale = new Vector3(0.1f, 0.1f);
        choc.GetComponent<Renderer>().enabled = true;
        while (t < 0.5f)
        {
            choc.localScale = Vector3.Lerp(choc.localScale, Vector3.one, t);
            t += Time.deltaTime * 2;
            yield return 0;
        }
        yield return new WaitForSeconds(0.1f);

        choc.GetComponent<Renderer>().enabled = false;
    }

    public bool Run(Vector3 force)
    {
        // While ScoreAct is not ready, a white ball or an already moving ball gets no force; other
        // balls are still pushed.
        if (!ScoreAct.diff.isReadytorun)
        {
            if (isBlanche || isRunning)
                return true;
        }

        isRunning = true;
        StopCoroutine("ReposBille");
        circle.enabled = true;
        // Force grows with the square of the drag length: a vector of length 10 gives 10²/50 = 2
        // along its direction.
        GetComponent<Rigidbody2D>().AddForce(force.normalized * force.sqrMagnitude / 50);
        ScoreAct.diff.StartRun();

        // Non-white balls return true; the white ball goes on to check what lies in its path and
        // returns false.
        if (!isBlanche)
            return true;

        // Probes a 0.8 circle centred 0.5 units ahead of the white ball in the shot direction and
        // credits each "rouge" or "orange" ball found there.
        int found = Physics2D.OverlapCircleNonAlloc(transform.position + force.normalized * 0.5f, 0.8f, colliders, billemask);
        if (found > 0)
        {
            for (int i = 0; i < found; i++)
            {
                if (colliders[i])
                {
                    string ti = colliders[i].tag;
                    if (ti == "rouge" || ti == "orange")
                    {
                        ScoreAct.diff.Add(ti);
                    }
                }
            }
        }
        return false;
    }

    void Impact(ContactPoint2D[] contacts, float speed, bool isCentre = false)
    {
        float jelly = TableGenerator.diff.jelly;
        // lastvelo is squared speed, so particles and shake need a speed above 100; the shake is
        // weaker on jellier tables.
        if (lastvelo > 10000)
        {
            Vector3 pos = contacts[0].point;
            impact.transform.position = pos;
            impact.Emit(6);
            TouchAct.diff.CamShake(speed / (0.7f + jelly / 3), pos - transform.position);
        }

        if (jelly > 0)
        {
            // With jelly 2 and squared speed 9000 the strength is 2·9000/60000 = 0.3, inside the
            // 0.05–0.4 clamp.
            float strength = Mathf.Clamp(jelly * speed / 60000f, 0.05f, 0.4f);
            TableGenerator.diff.Wobble(transform.position, strength, isCentre);
        }
    }

    void OnCollisionStay2D(Collision2D cont)
    {
        switch (cont.transform.tag)
        {
            case "bande":
                wrongPos++;
                // After more than 10 stay callbacks while still overlapping the cushion layer
                // within 0.4, the ball is nudged half its x scale toward the origin; past 40
                // nudges it is placed at a random angle 25 units from the origin.
                if (wrongPos > 10 && Physics2D.OverlapCircle(transform.position, 0.4f, bandemask) != null)
                {
                    overallWrongPos++;
                    if (overallWrongPos > 40)
                    {
                        overallWrongPos = 0;
                        transform.position = Quaternion.AngleAxis(Utils.RandInt(0, 360), Vector3.forward) * Vector3.up * 25f;
                    }
                    else
                    {
                        wrongPos = 0;
                        transform.position = transform.position - transform.position.normalized * transform.localScale.x / 2f;
                    }
                }
                break;
            case "centre":
                wrongPos2++;
                // The centre cushion uses the same counts but pushes the ball outward, turned 10
                // degrees, and past 40 nudges moves it to (25,25,0).
                if (wrongPos2 > 10 && Physics2D.OverlapCircle(transform.position, 0.4f, bandemask) != null)
                {
                    overallWrongPos++;
                    if (overallWrongPos > 40)
                    {
                        transform.position = new Vector3(25, 25, 0);
                        overallWrongPos = 0;
                    }
                    else
                    {
                        wrongPos2 = 0;
                        transform.position = transform.position + Quaternion.AngleAxis(10, Vector3.forward) * transform.position.normalized * transform.localScale.x / 2f;
                    }
                }
                break;
        }
    }
    void OnCollisionEnter2D(Collision2D cont)
    {
        string tag = cont.transform.tag;
        // The centre obstacle counts as a cushion for sound, callback and overlap handling.
        bool isBande = tag == "bande" || tag == "centre" ? true : false;
        if (isBande)
        {
            if (OnHitBande != null)
            {
                if (ScoreAct.diff.isRunning)
                {
                    OnHitBande();
                }
            }
            else
            {
                if (JukeBox.diff)
                    JukeBox.diff.PlaySource(GetComponent<AudioSource>(), bande);
            }
        }
        else
        {
            // Touching anything that is not a cushion clears both stay counters, so only unbroken
            // cushion contact leads to a nudge.
            if (wrongPos > 0 || wrongPos2 > 0)
            {
                wrongPos2 = 0;
                wrongPos = 0;
            }
        }

        // The white ball passes its squared speed to Impact, reports the struck tag to ScoreAct,
        // then looks for coloured balls it has just set moving.
        if (isBlanche)
        {
            bool isCentre = tag == "centre" ? true : false;
            Impact(cont.contacts, lastvelo, isCentre);
            ScoreAct.diff.Bing(tag);
            TestOverlapBlanche();
        }
        else
        {
            // A coloured ball hit by a ball stops its halo loop and plays the contact sound; if it
            // was resting it checks for the white ball nearby before being marked running.
            if (!isBande)
            {
                StopInfiniteAround();
                if (JukeBox.diff)
                    JukeBox.diff.PlaySource(GetComponent<AudioSource>(), contact);
                if (!isRunning)
                {
                    TestOverlap();
                    isRunning = true;
                }
            }
            else
            {
                TestOverlap();
            }
        }
    }

    public void TestOverlap()
    {
        // Queries every layer within 2·size and scans all three slots; the ball's own tag is
        // scored only if the white ball is touching and running.
        if (Physics2D.OverlapCircleNonAlloc(transform.position, 2f * size, colliders) > 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] && colliders[i].tag == "blanche")
                {
                    // A fresh buffer after a match stops old entries from being read by later
                    // scans.
                    colliders = new Collider2D[3];
                    if (diffB.isRunning)
                        ScoreAct.diff.Add(transform.tag);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Scores at most one coloured ball per call, within 4·size, and only one whose squared speed
    /// grew by more than 1 since its last Update.
    /// </summary>
    void TestOverlapBlanche()
    {
        if (!isRunning) return;

        int found = Physics2D.OverlapCircleNonAlloc(transform.position, 4f * size, colliders);
        if (found > 0)
        {
            for (int i = 0; i < found; i++)
            {
                if (colliders[i])
                {
                    string tag = colliders[i].tag;
                    if (tag == "rouge" || tag == "orange")
                    {
                        if (colliders[i].GetComponent<BilleAct>().GetAcc() > 1)
                        {
                            colliders = new Collider2D[3];
                            ScoreAct.diff.Add(tag);
                            return;
                        }
                    }
                }
            }
        }
    }

    Vector3 effectOrientation;
    bool hasEffect;
    float effectMagnitude;
    float seuil;
    float size;

    public void Effect(Vector3 sens, float magnitude = 1)
    {
        // effectOrientation points from the ball toward sens, and its angle rotates the trail
        // sprites.
        effectOrientation = -(transform.position - sens).normalized;
        float angle = Mathf.Atan2(effectOrientation.y, effectOrientation.x) * Mathf.Rad2Deg;
        Quaternion ang = Quaternion.AngleAxis(angle, Vector3.forward);

        StopCoroutine("AnimEffect");

        traine[0].enabled = traine[1].enabled = traine[2].enabled = true;

        if (hasEffect)
        {
            // Repeated calls during a spin add 0.3 up to 5; the first call sets lastvelo/300
            // clamped to 0.4–3, so 600 gives 2.
            effectMagnitude = Mathf.Clamp(effectMagnitude + 0.3f, 0, 5);
            StartCoroutine("AnimEffect", ang);
        }
        else
        {
            StartCoroutine("AnimEffect", ang);
            hasEffect = true;
            effectMagnitude = Mathf.Clamp(lastvelo / 300f, 0.4f, 3);
            StartCoroutine("DoEffect");
        }
    }

    void PosTraine(Quaternion ang, float t = 0)
    {
        // Sprites sit 0.1, 0.2 and 0.3 behind, scaled by t and clamp(lastvelo/3000, 0.8, 2); with
        // lastvelo 4500 and t = 1 the last one sits 0.45 behind.
        float speed = t * Mathf.Clamp(lastvelo / 3000f, 0.8f, 2f);
        traine[0].transform.localPosition = ang * Vector3.left * 0.1f * speed;
        traine[1].transform.localPosition = ang * Vector3.left * 0.2f * speed;
        traine[2].transform.localPosition = ang * Vector3.left * 0.3f * speed;
    }

    void StopEffect()
    {
        StopCoroutine("DoEffect");
        traine[0].enabled = traine[1].enabled = traine[2].enabled = false;
    }

    IEnumerator AnimEffect(Quaternion ang)
    {
        float t = 0;
        while (t < 1)
        {
            PosTraine(ang, t);
            t += Time.deltaTime * 6;
            yield return 0;
        }
        yield return new WaitForSeconds(0.2f);

        traine[0].enabled = traine[1].enabled = traine[2].enabled = false;
    }

    IEnumerator DoEffect()
    {
        float t = 0;
        float tmax = 1.5f;
        while (t < tmax && isRunning)
        {
            // The factor rises from 0 at t = 0 to 1 at t = 0.75 and back to 0 at 1.5, a smooth
            // pulse scaled by effectMagnitude; it ends early once the ball stops.
            float sin = (1 + Mathf.Sin((3 * Mathf.PI) / 2 + 2 * Mathf.PI * (t / tmax))) / 2 * effectMagnitude;
            GetComponent<Rigidbody2D>().AddForce(effectOrientation * sin);
            t += Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.2f);

        traine[0].enabled = traine[1].enabled = traine[2].enabled = false;
    }
}
