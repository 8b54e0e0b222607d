/*
 * Reports when this object's vertical local position crosses any of a list of marker heights.
 * Start records which markers the object sits above, attaches a MapLevelDisplay to levelGo, which
 * sets itself as the callback, and reports the nearest marker once. FixedUpdate then fires the
 * callback for each marker whose above/below state changed since the previous step. The display
 * shows the reported text and rotates a pie-slice texture it draws for the marker count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class DragAndNotifyStep : MonoBehaviour {
    [Serializable]
    public class SnapParam
    {
        public float pos;
        public string text;
    }
    [SerializeField]
    Transform levelGo;
    [SerializeField]
    SnapParam[] locations;

    public SnapParam[] GetLocations()
    {
        return this.locations;
    }

    int _currIdx = 0;

    private System.Action<int, string> _onSnap;

    /// <summary>
    /// Maps marker index to 1 when y is above that marker's pos and 0 otherwise; lastStates holds
    /// the previous physics step.
    /// </summary>
    Dictionary<int, int> lastStates;
    Dictionary<int, int> currState;

    public DragAndNotifyStep SetOnSnap(System.Action<int, string> onSnap)
    {
        this._onSnap = onSnap;

        return this;
    }

    void Start()
    {
        checkState(ref lastStates);

        // Walks the markers until the distance grows, assuming ordered pos values: pos 0, 100, 200
        // with y 110 gives gaps 110, 10, 90, so index 1 is picked. If the gaps keep shrinking, the
        // starting value keeps the last marker.
        int minPosIdx = locations.Length - 1;
        float minPosAbs = Mathf.Abs(locations[0].pos - transform.localPosition.y);
        for (int i = 1; i < locations.Length; i++)
        {
            float gap = Mathf.Abs(locations[i].pos - transform.localPosition.y);
            if (gap > minPosAbs)
            {
                minPosIdx = i - 1;
                break;
            }
            minPosAbs = gap;
        }

        // Init must run before the call below, since it is what sets _onSnap.
        levelGo.gameObject.AddComponent<MapLevelDisplay>().Init(this);
        _onSnap(minPosIdx,locations[minPosIdx].text);
    }

    void checkState(ref Dictionary<int, int> states){
        if(states == null){
            states = new Dictionary<int, int>();
        }
        for (int i = 0; i < locations.Length; i++)
        {
            int state = transform.localPosition.y > locations[i].pos ? 1 : 0;
            if(states.ContainsKey(i)){
                states[i] = state;
            }else{
                states.Add(i,state);
            }
        }
    }

    public void FixedUpdate(){
        checkState(ref currState);
        for (int i = 0; i < locations.Length; i++){
            // Several markers crossed in one step each fire, in index order.
            if(lastStates[i] != currState[i]){
                _onSnap(i,locations[i].text);
            }
            lastStates[i] = currState[i];
        }
    }


    class MapLevelDisplay : MonoBehaviour
    {
        DragAndNotifyStep dragger;
        RawImage _sector;
        Text _text;

        public void Init(DragAndNotifyStep dragger)
        {
            this.dragger = dragger;

            _sector = transform.Find("_sector").GetComponent<RawImage>();
            _text = transform.Find("_Text").GetComponent<Text>();
            _text.text = dragger.GetLocations()[0].text;

            dragger.SetOnSnap(onSnap);

            initSector(dragger.GetLocations().Length);
        }

        void onSnap(int idx,string arg)
        {
            _text.text = arg;
            // With 4 markers the step is 90°, so idx 1 gives 270°; with one marker stepAngle_R
            // stays 0 and the angle is always 360.
            _sector.transform.localEulerAngles = new Vector3(0, 0, (360f - idx * stepAngle_R * Mathf.Rad2Deg));
        }

        public void setProgress(float p)
        {
            // Progress 0..1 maps to a full turn down to zero, so p = 0.25 gives 270°.
            _sector.transform.localEulerAngles = new Vector3(0, 0, (1 - p) * 360);
        }

        float stepAngle_R;

        public void initSector(int secsCount)
        {
            // The rounded-up width is halved with integer division and doubled, so width 101 gives
            // center 50 and a 100-pixel texture.
            int tex_size = Mathf.CeilToInt(_sector.GetComponent<RectTransform>().sizeDelta.x);
            int center_offet = Mathf.CeilToInt((int)(tex_size / 2));
            Texture2D circle = new Texture2D(center_offet * 2, center_offet * 2);
            Color bk = new Color(0, 0, 0, 0.0f);
            int rSqrt = center_offet * center_offet;
            //绘制扇形
            if (secsCount == 1)
            {
                for (int i = 0; i < tex_size; i++)
                {
                    for (int j = 0; j < tex_size; j++)
                    {
                        circle.SetPixel(i, j, (i - center_offet) * (i - center_offet) + (j - center_offet) * (j - center_offet) < rSqrt ? Color.white : bk);
                    }
                }
            }
            else if (secsCount == 2)
            {
                // Two markers: only the right half of the disc is filled.
                stepAngle_R = Mathf.PI;
                for (int i = 0; i < tex_size; i++)
                {
                    for (int j = 0; j < tex_size; j++)
                    {
                        circle.SetPixel(i, j, i < center_offet ? bk : (i - center_offet) * (i - center_offet) + (j - center_offet) * (j - center_offet) < rSqrt ? Color.white : bk);
                    }
                }
            }
            else
            {
                // Three or more: a wedge in the right half where y/x > tan(90° - step), i.e.
                // between 90° - step and 90° above the x axis; with 4 markers that is the
                // upper-right quadrant.
                stepAngle_R = 2 * Mathf.PI / secsCount;
                float tan_base = Mathf.Tan(Mathf.PI / 2 - stepAngle_R);
                for (int i = 0; i < tex_size; i++)
                {
                    for (int j = 0; j < tex_size; j++)
                    {
                        int new_i = i - center_offet;
                        int new_j = j - center_offet;
                        if (new_i < 0)
                        {
                            circle.SetPixel(i, j, bk);
                            continue;
                        }
                        else if (new_i * new_i + new_j * new_j < rSqrt)
                        {
                            circle.SetPixel(i, j, (float)new_j / (float)new_i > tan_base ? Color.white : bk);
                        }
                        else
                        {
                            circle.SetPixel(i, j, bk);
                        }
                    }
                }
            }

            circle.Apply();
            this._sector.texture = circle;
        }
    }

}
