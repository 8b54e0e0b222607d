/*
 * Creates and tracks Fake bubbles and places each on the next of a fixed set of rows. Bubbles come
 * from GameObjectPool by prefab name, or are built through the tablature view when the pool has
 * none. The first success bubble after a fail bubble clears all listed fail bubbles. Each success
 * row keeps a growing x offset so that bubbles on the same row don't overlap. HasSuccesssFake
 * resets those offsets once no success bubble is showing, and the avatar URL list lets each
 * download start once.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FakeController : MonoBehaviour
{
    public float[] failFakeYArray;
    public float[] successFakeYArray;
    /// <summary>
    /// Running x offset per success row; 0 marks a row that has not been used and gets a random
    /// start.
    /// </summary>
    private float[] successFakeXOffests;
    /// <summary>
    /// Row cursor shared by both kinds, so fail and success bubbles advance the same counter.
    /// </summary>
    private int index;

    private List<Fake> fakeList=new List<Fake>();
    /// <summary>
    /// Starts true so that the very first success bubble also clears fail bubbles.
    /// </summary>
    private bool lastIsFail=true;

    private List<string> avatarUrlList = new List<string>();


    public void CreateFake(TablatureViewController tablatureViewController,Json_fake json_fake, RectTransform fakesRTF, float timeLinePosx,float xPos,FakeType fakeType)
    {
        if (successFakeXOffests == null)
        {
            successFakeXOffests = new float[successFakeYArray.Length];
        }
        string name;
        float[] posYArray;
        if (fakeType == FakeType.Fail)
        {
            name = "FailFake";
            posYArray = failFakeYArray;
            lastIsFail = true;
        }
        else
        {
            name = "SuccessFake";
            posYArray = successFakeYArray;
        }

        GameObject fakeObject = GameObjectPool.Instance.GetFromPool(name);
        if (fakeObject == null)
        {
            fakeObject = tablatureViewController.CracteObject(fakesRTF, name);
        }
        Fake fake = fakeObject.GetComponent<Fake>();
        // The cursor advances before use: with 3 rows, calls use rows 1, 2, 0.
        index = (index + 1) % posYArray.Length;
        if (fakeType == FakeType.Success)
        {
            if (lastIsFail)
            {
                ClearFailFakeList();
                lastIsFail = false;
            }
            if (successFakeXOffests[index] == 0)
            {
                // Integer overload, giving -80 up to 79.
                successFakeXOffests[index] = Random.Range(-80, 80);
            }
            // Pushes the row right by 20 per payload byte plus 200; a 5-byte payload adds 300. The
            // byte count depends on Encoding.Default.
            successFakeXOffests[index] += Encoding.Default.GetBytes(json_fake.payload).Length * 20 + 200;
            xPos += successFakeXOffests[index];
        }
        fake.SetFakeMessage(tablatureViewController, json_fake, fakesRTF, timeLinePosx, new Vector2(xPos, posYArray[index]));
        // A pooled object can return as the same Fake, so it is not listed twice.
        if (!fakeList.Contains(fake))
        {
            fakeList.Add(fake);
        }
    }

    public void ClearFakeList()
    {
        // Each Destroy returns the bubble to the pool, and the list is drained from the front
        // until it is empty.
        while (fakeList.Count > 0)
        {
            fakeList[0].Destroy();
            fakeList.RemoveAt(0);
        }
    }

    public void ClearFailFakeList()
    {
        // i advances only when nothing was removed, because RemoveAt shifts later items down.
        int i = 0;
        while (i < fakeList.Count)
        {
            if (fakeList[i].fakeType == FakeType.Fail)
            {
                fakeList[i].Destroy();
                fakeList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    private static ArrayHelper.SelectHandler<Fake> dt;
    public bool HasSuccesssFake()
    {
        Fake fake = ArrayHelper.SelectOne<Fake>(fakeList.ToArray(), p =>
        {
            bool b = true;
            return p.fakeType == FakeType.Success && p.isShow == b;
        });
        if (fake != null)
        {
            return true;
        }
        else
        {
            // Offsets are null until CreateFake first runs.
            if (successFakeXOffests!=null)
            {
                for (int i = 0; i < successFakeXOffests.Length; i++)
                {
                    successFakeXOffests[i] = 0;
                }
            }
            return false;
        }
    }

    public bool ContainsAvatarUrl(string avatarUrl)
    {
        if (avatarUrlList.Contains(avatarUrl))
        {
            return true;
        }
        else
        {
            avatarUrlList.Add(avatarUrl);
            return false;
        }
    }
}
