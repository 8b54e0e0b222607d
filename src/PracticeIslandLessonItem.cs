/*
 * Maps a chord name to a fixed color and drives one lesson entry: Start fills its texts and
 * difficulty sprite from the assigned practice and wires its button to load that lesson, while
 * UpdateView and PlayStarAnim show the star level from the state's highest score.
 */
using Fireworks;
using UnityEngine;
using UnityEngine.UI;

public class ChordColor
{
    public static Color GetChordNoteColor(string chordName)
    {
        if (string.IsNullOrEmpty(chordName))
        {
            return Color.gray;
        }

        // Only the first character counts and matching is case-sensitive: "Cm7" gets the C color,
        // while "cm" or "H" falls to gray.
        switch (chordName[0])
        {
            case 'A':
                return new Color(0xD2 / 255f, 0x96 / 255f, 0x00 / 255f, 1f);
            case 'B':
                return new Color(0xEC / 255f, 0x68 / 255f, 0x4F / 255f, 1f);
            case 'C':
                // Each channel is a hex byte divided by 255, giving a value from 0 to 1; for C,
                // 0x18/255≈0.094 and 0xFF/255=1.
                return new Color(0x18 / 255f, 0x73 / 255f, 0xFF / 255f, 1f);
            case 'D':
                return new Color(0x00 / 255f, 0x5D / 255f, 0xE9 / 255f, 1f);
            case 'E':
                return new Color(0xF2 / 255f, 0x47 / 255f, 0x40 / 255f, 1f);
            case 'F':
                return new Color(0xEE / 255f, 0x25 / 255f, 0x1E / 255f, 1f);
            case 'G':
                return new Color(0xEE / 255f, 0xB6 / 255f, 0x2D / 255f, 1f);
            default:
                return Color.gray;
        }
    }
}

public class PracticeIslandLessonItem : MiraElement
{
    [HideInInspector]
    public PracticeIslandPanel practiceIslandPanel;
    [HideInInspector]
    public MiraPractice practice;
    [HideInInspector]
    public PracticeState state;
    public Text lessonNameText;
    public Text lessonDescriptionText;
    public Button buttonGo;
    public StarController starController;
    public Image hardnessImage;
    public Sprite[] hardnessSprites;

    void Start()
    {
        practiceIslandPanel = GetComponentInParent<PracticeIslandPanel>();
        lessonNameText.text = practice.chineseName;
        lessonDescriptionText.text = practice.description;
        // A difficulty with no matching sprite leaves the image unchanged.
        if(practice.hardness < hardnessSprites.Length)
        {
            hardnessImage.sprite = hardnessSprites[practice.hardness];
        }
        
        buttonGo.onClick.AddListener(() => {
            // LoadLesson takes no argument, so the lesson index is stored on the course state
            // first.
            app.playgroundManager.GetCourseState().latestLessonIdx = practice.order;
            app.playgroundManager.LoadLesson();
        });
    }

    public void UpdateView()
    {
        starController.SetViewImmediate(MiraTools.ScoreToStarLevel(state.highestScore));
    }

    public void PlayStarAnim()
    {
        starController.SetViewWithAnim(0.5f,0.5f, MiraTools.ScoreToStarLevel(state.highestScore));
    }
}
