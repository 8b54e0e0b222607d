/*
 * Drives a practice-mode progress bar built from three Unity sliders that share a 0..1 range: a
 * main playback slider, and a left and right slider that bound the practice region. UpdateValue
 * pushes playback progress into the main slider unless the user is holding it. The two bounds
 * clamp each other at least one measure apart and pull the main slider along while dragged,
 * scrolling the tablature, and on release they pass the new start or end time to PracticeManager.
 * Only one bound can be dragged at a time, enforced by the isDragLeft/isDragRight flags and by
 * disabling the other slider. CreateThumbnail lazily runs InitAwake when practiceM is still null,
 * then lays pooled colored rectangles over the background as a miniature score, which
 * ClearThumbnailItem hands back to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class SliderController : MiraElement {


   private Slider slider;
   private RectTransform backgroundRtf;

   private Transform handleTf;
   private Image handleCircle;

   private Slider leftSlider;
   private Slider rightSlider;
   private Image leftImage;
   private Image rightImage;

   // 默认色或（取消）左右选中的颜色
   private Color blueColor = new Color(30f/(float)255, (float)36/(float)255, (float)82/(float)255,1);
   // 选中颜色
   private Color yellowColor = new Color((float)243/(float)255, (float)198/(float)255, (float)65/(float)255,1);

   private bool isDragging = false;

   private List<GameObject> itemList = new List<GameObject>();

   /// <summary>
   /// Zero means not yet fetched; OnPointerDown loads it from tablatureVC once, and until then the
   /// one-measure gap in the bound clamps is zero.
   /// </summary>
   private float measureValueInMusicWidth = 0; // 一个小节在整个音乐中的值
   /// <summary>
   /// One beat's width divided by FixedAmount, e.g. a beat of 0.02 gives a step of 0.005, used as
   /// the snapping grid for tablature refreshes.
   /// </summary>
   private float fixedValueInMusicWidth = 0; // 等分值
   private PracticeManager practiceM;
   private bool isPlaying = false;
   private const int FixedAmount = 4; // 被分为多少份


   /// <summary>
   /// Last snapped value sent to MoveScore, so repeated identical values do not rescroll.
   /// </summary>
   private float lastValue = 0; // 八分音符的索引位置，用于刷新view

   private bool isDragLeft = false;
   private bool isDragRight = false;
   /// <summary>
   /// Set when a right drag paused playback by passing the playhead, so release resumes audio
   /// exactly once.
   /// </summary>
   private bool isPauseOnDragRight = false;
   /// <summary>
   /// Stored in slider units (0..1), not seconds.
   /// </summary>
   private float timeValue; // 开始播放的那一刻缓存下播放时间

   /// <summary>
   /// Wiring every listener and EventTrigger here means a second call would add duplicate triggers;
   /// CreateThumbnail only calls it while practiceM is null.
   /// </summary>
   private void InitAwake() {
      backgroundRtf = TransformHelper.FindChild<RectTransform>(transform, "Background");
      slider = GetComponent<Slider>();

      handleTf = TransformHelper.FindChild<Transform>(transform, "_Handle");
      handleCircle = TransformHelper.FindChild<Image>(handleTf, "_circle");
      slider.onValueChanged.AddListener(OnValueChange);

      var trigger = slider.gameObject.AddComponent<EventTrigger>();
      AddTriggersListener(trigger, EventTriggerType.PointerDown, PointerDown);
      AddTriggersListener(trigger, EventTriggerType.PointerUp, PointerUp);

      leftSlider = TransformHelper.FindChild<Slider>(transform, "_LeftSlider");
      leftImage = TransformHelper.FindChild<Image>(leftSlider.transform, "_leftImage");
      // This assignment fires OnValueChangeOnLeft, which returns early because isDragLeft is still
      // false.
      leftSlider.value = 0;
      leftSlider.onValueChanged.AddListener(OnValueChangeOnLeft);
      var triggerLeft = leftSlider.gameObject.AddComponent<EventTrigger>();
      AddTriggersListener(triggerLeft, EventTriggerType.PointerDown, PointerDownOnLeft);
      AddTriggersListener(triggerLeft, EventTriggerType.PointerUp, PointerUpOnLeft);

      rightSlider = TransformHelper.FindChild<Slider>(transform, "_RightSlider");
      rightImage = TransformHelper.FindChild<Image>(rightSlider.transform, "_rightImage");
      rightSlider.value = 1;
      rightSlider.onValueChanged.AddListener(OnValueChangeOnRight);
      var triggerRight = rightSlider.gameObject.AddComponent<EventTrigger>();
      AddTriggersListener(triggerRight, EventTriggerType.PointerDown, PointerDownOnRight);
      AddTriggersListener(triggerRight, EventTriggerType.PointerUp, PointerUpOnRight);

      var fill = TransformHelper.FindChild<RectTransform>(transform, "_Fill");
      fill.anchoredPosition = Vector3.zero;
      // Keeps the fill's width but collapses its height to zero.
      fill.sizeDelta = new Vector2(fill.rect.width, 0);

      practiceM = PracticeManager.getInstance();

   }

   private void AddTriggersListener(EventTrigger trigger, EventTriggerType eventType, UnityEngine.Events.UnityAction<BaseEventData> action) {
      Debug.Log("********************************   " + trigger.name);
      EventTrigger.Entry entry = new EventTrigger.Entry();
      entry.eventID = eventType;
      entry.callback.AddListener(action);
      trigger.triggers.Add(entry);
   }

   /// <summary>
   /// 进度条更新
   /// </summary>
   public void UpdateValue(float progress) {
      if (!gameObject.activeInHierarchy) {
         return;
      }
      // Skipped while the main handle is held, so incoming progress does not fight the user's
      // drag.
      if (!isDragging)
         slider.value = progress;
   }

   private void PointerDown(BaseEventData data) {
      // In Performance mode the main handle neither highlights nor reports a finished drag.
      if (practiceM.ModelType == ModelType.Performance) {
         return;
      }
      handleCircle.color = yellowColor;
      isDragging = true;
   }

   private void PointerUp(BaseEventData data) {
      if (practiceM.ModelType == ModelType.Performance) {
         return;
      }
      handleCircle.color = blueColor;
      isDragging = false;
      // Reports the value after OnValueChange has clamped it inside the bounds.
      practiceM.SliderFinishedDragging(slider.value);
   }

   /// <summary>
   /// Keeps the main slider inside [left, right], e.g. left 0.2, right 0.6, value 0.7 becomes 0.6;
   /// the assignment re-enters this handler once with an in-range value.
   /// </summary>
   private void OnValueChange(float value) {
      if (value < leftSlider.value) {
         slider.value = leftSlider.value;
      } else if (value > rightSlider.value) {
         slider.value = rightSlider.value;
      }
   }

   private void OnPointerDown() {
      if (measureValueInMusicWidth == 0) {
            measureValueInMusicWidth = practiceM.tablatureVC.measureValueInMusicWidth;
            fixedValueInMusicWidth = practiceM.tablatureVC.beatValueInMusicWidth / FixedAmount;
      }

      // Snapshot of playback state at press time, used by the release handlers to decide between
      // resuming and seeking.
      isPlaying = practiceM.IsPlaying();
   }

   // 处理左侧滑块的的值， 吸附到最近的八分音符（value计算的时候误差造成的）
   private float ProcessingLeftSliderValue(float leftSliderValue) {
      // Rounds up to the next grid step, e.g. step 0.005 and value 0.0123 give 2.46, ceiling 3,
      // result 0.015.
      int count = Mathf.CeilToInt(leftSliderValue / fixedValueInMusicWidth);
      return fixedValueInMusicWidth * count;
   }

   // 如果值不一样刷新tablature
   private void RefreshView(float value) {
      if (value != lastValue) {
         // MoveScore takes seconds, so the 0..1 value is scaled by the song length.
         practiceM.tablatureVC.MoveScore(value * practiceM.songLengthInSeconds, false);
         lastValue = value;
      }
   }

   // 拖动左侧滑块
   private void PointerDownOnLeft(BaseEventData data) {
      if (isDragRight) {
         return;
      }
      // Locks the other bound for the duration of the drag; PointerUpOnLeft unlocks it.
      rightSlider.interactable = false;

      // 从头开始播放
      practiceM.SetStartTimeForPracticeModel(0);

      isDragLeft = true;
      OnPointerDown();

      leftImage.color = yellowColor;
      handleTf.gameObject.SetActive(false);
      if (isPlaying) {
         practiceM.PauseAudio();
      }
   }

   // 拖动左侧滑块
   private void PointerUpOnLeft(BaseEventData data) {
      // Ignores a release whose press was rejected because the right bound was being dragged.
      if (!isDragLeft) {
         return;
      }
      rightSlider.interactable = true;
      isDragLeft = false;

      leftImage.color = blueColor;
      handleTf.gameObject.SetActive(true);
      // 设置leftSlider时会刷新view
      leftSlider.value = slider.value;
      // 开始播放时间
      practiceM.SetStartTimeForPracticeModel(leftSlider.value);

      // Playback is resumed from the new start only if it was playing at press time; otherwise the
      // position is sought while paused.
      if (isPlaying) {
         practiceM.PlayAudio();
         practiceM.PlayOnStartTime();
      }
      // 暂停的时候拖动
      else {
         practiceM.PracticeDragToSeekTimeOnPause();
      }
   }

   // 左侧滑块滑动时（包含拖动）
   private void OnValueChangeOnLeft(float value) {
      if (!isDragLeft) {
         return;
      }

      // Example: right 0.8, measure 0.1, left dragged to 0.75 is pushed back to 0.7; that
      // assignment re-enters this handler and passes the check.
      if (leftSlider.value > rightSlider.value - measureValueInMusicWidth) {
         // 限定在右侧滑块左边一个小节的位置
         leftSlider.value = rightSlider.value - measureValueInMusicWidth;
         return;
      } 
      // 左右滑动的时候跟随滑动方块移动
      slider.value = leftSlider.value;
      RefreshViewOnLeftDrag();
   }

   // 根据左侧滑块的值刷新tablature,只有在移动的距离大于8分音符的情况下重新滚动
   private void RefreshViewOnLeftDrag() {
      float count1Value = ProcessingLeftSliderValue(leftSlider.value);
      // Skips the scroll when the snapped position would fall within the last measure before the
      // right bound.
      if (count1Value >= rightSlider.value - measureValueInMusicWidth) {
         // 如果左侧滑块与右侧滑块在同一个小节上，就先不刷新
         return;
      }

      RefreshView(count1Value);
   }

   // 拖动右侧滑块
   private void PointerDownOnRight(BaseEventData data) {
      if (isDragLeft) {
         return;
      }
      leftSlider.interactable = false;
      isDragRight = true;

      // 设置结束时间（默认为歌曲结束）
      practiceM.SetEndTimeForPracticeModel(1);

      // 缓下时间，拖动结束后判断是否从该位置开始播放
      timeValue = slider.value;
      // timeValue is cached before OnPointerDown so it holds the playhead as it was when the press
      // began.
      OnPointerDown();
      rightImage.color = yellowColor;

      handleTf.gameObject.SetActive(false);
   }

   // 拖动右侧滑块
   private void PointerUpOnRight(BaseEventData data) {
      if (!isDragRight) {
         return;
      }
      // Re-enables the left bound that PointerDownOnRight locked.
      leftSlider.interactable = true;
      isDragRight = false;

      rightImage.color = blueColor;
      handleTf.gameObject.SetActive(true);

      // 设置End结束时间为右侧滑块的值 
      practiceM.SetEndTimeForPracticeModel(rightSlider.value);

      if (isPlaying) {
         if (isPauseOnDragRight) {
            practiceM.PlayAudio();
            isPauseOnDragRight = false;
         }
         // 如果播放头拖到右侧进度条的左边从播放头开始播
         if (rightSlider.value < timeValue) {
            practiceM.PlayOnStartTime();
         }
      } 
      // 暂停的时候拖动
      else {
         practiceM.PracticeDragToSeekTimeOnPause();
      }
      
   }

   // 右侧滑块滑动时（包含拖动）
   private void OnValueChangeOnRight(float value) {
      if (!isDragRight) {
         return;
      }

      // Mirror of the left clamp: the right bound stays at least one measure past the left one.
      if (rightSlider.value < leftSlider.value + measureValueInMusicWidth) {
         // 限定在左侧滑块右边一个小节的位置
         rightSlider.value = leftSlider.value + measureValueInMusicWidth;
         return;
      }

      if (isPlaying) {
         // The first time the bound crosses left of the playhead during playback, audio pauses and
         // the playhead position is cached again.
         if (rightSlider.value < slider.value && !isPauseOnDragRight) {
            practiceM.PauseAudio();
            timeValue = slider.value;
            isPauseOnDragRight = true;
         }
         // Example: timeValue 0.5, bound dragged to 0.4 pulls the main slider to 0.4; dragged back
         // to 0.6, the main slider stays at 0.5.
         if (rightSlider.value < timeValue) {
             // 左右滑动的时候跟随滑动方块移动
             slider.value = rightSlider.value;
             RefreshViewOnRightDrag();
         } else {
            // 如果右侧slider超出了缓存的timeValue，就不再滑动方块了
             slider.value = timeValue;
         }
         
      } else {
            // 左右滑动的时候跟随滑动方块移动
            slider.value = rightSlider.value;
            RefreshViewOnRightDrag();
      }
   }

   // 根据右侧滑块的值刷新tablature,只有在移动的距离大于8分音符的情况下重新滚动
   private void RefreshViewOnRightDrag() {
      // Reuses the same round-up snapping as the left bound.
      float count1Value = ProcessingLeftSliderValue(rightSlider.value); // SliderValue相等不刷新
      if (count1Value <= leftSlider.value + measureValueInMusicWidth) {
         // 如果左侧滑块与右侧滑块在同一个小节上，就先不刷新
         return;
      }

      RefreshView(count1Value);
   }

   // 点击Practice重置该Slider的位置
   public void OnPracticeModel() {
      // These assignments happen with both drag flags false, so the bound handlers ignore them and
      // send no times to PracticeManager.
      leftSlider.value = 0;
      rightSlider.value = 1;
   }

   /// <summary>
   /// 生成小缩略图
   /// </summary>
   public void CreateThumbnail(MusicXML xml) {
      if(practiceM == null) {
         InitAwake();
      }

      int thumbRow;
      if (GlobalData.CurrInstrument == Instrument.Guitar) {
         // Six rows for guitar, four otherwise; each row is 80 divided by the row count, e.g. 20
         // for four rows.
         thumbRow = 6;
      } else {
         thumbRow = 4;
      }

      // 获取宽、高
      float bgWidth = backgroundRtf.rect.width;
      float bgHeight = 80f;
      // 获取总长度（单位长度x小节，这里是总面板的单位）
      float x = bgWidth / (xml.GetMeasureCount() * xml.beats);

      // 获取每个音符单位高度
      float lowestStrinsWidth = bgHeight / (thumbRow);

      // 遍历每个Node
      int noteCount = xml.GetNoteCount();

      // 保存p_note（为了同和弦其他音符的长度打通用）
      Note_Node p_node = null;
      for (int i = 0; i < noteCount; i++) {
         // Rest entries and negative note ids produce no block.
         var node = xml.GetNote(i);

         // 如果是Rest类音符不显示
         if (node.noteId < 0 || node.isResets) {
            continue; // 进入下一次循环
         }

         // 获取图块的颜色
         Color newColor = MiraTools.GetNoteColor(node);
         // s1 and s2 track the lowest and highest string among chord members, starting from the
         // note's own string.
         int s1 = node._string;
         int s2 = node._string;
         // 如果是：和弦生成的颜色
         for (int j = 0; j < node.samePosXNoteList.Count; j++) {
            var e = node.samePosXNoteList[j];
            // Chord members recolor the block by harmony root and stretch its height; other notes
            // at the same x get their own single-row block.
            if (e.IsPartOfChord) {
               newColor = MiraTools.GetChordColor(xml.harmonyList[e.harmonyId].root_step);
               // 获取和弦整个色块的高度
               if (e._string < s1)
                  s1 = e._string;
               if (e._string > s2)
                  s2 = e._string;
            }
            else {
               // 生成和弦后面跟着“单个”的音
               float m_x2 = e.measureId * xml.beats * x + e.xOffset * x;
               // Rows grow downward: string 1 sits at 0, string 3 at minus two row heights.
               float m_y2 = -lowestStrinsWidth * (e._string - 1);
               float width2 = e.GetNoteWidth() * x;
               float height2 = lowestStrinsWidth;

               CreateThumbnailItem(new Vector2(m_x2, m_y2),
                  new Vector2(width2, height2),
                  MiraTools.GetNoteColor(e));
            }
         }

         // Horizontal position is the measure start in beats plus the note's offset, scaled to
         // width.
         float m_x = node.measureId * xml.beats * x + node.xOffset * x;
         float m_y = -lowestStrinsWidth * (s1 - 1);

         // 如果多个音符连在一起延长长度
         float width = node.GetNoteWidth() * x;
         // Spans strings s1 to s2, e.g. strings 2 to 5 with row 20 give height 80 starting at
         // minus 20.
         float height = lowestStrinsWidth * (s2 - s1 + 1);

         CreateThumbnailItem(new Vector2(m_x, m_y),
            new Vector2(width, height),
            newColor);
         p_node = node;
      }
   }

   // 生成缩略图
   private void CreateThumbnailItem(Vector2 pos, Vector2 size, Color color) {
      // Reuses a pooled item when one is available, otherwise creates a new one under the
      // background.
      var thumbnailItem = GameObjectPool.Instance.GetFromPool("_thumbnailItem");
      if (thumbnailItem == null) {
         thumbnailItem = practiceM.tablatureVC.CracteObject(backgroundRtf, "_thumbnailItem");
      }

      var image = thumbnailItem.GetComponent<Image>();

      // Reparenting and resetting rotation clear any transform left over from the item's previous
      // use.
      image.rectTransform.SetParent(backgroundRtf);
      image.rectTransform.anchoredPosition = pos;
      image.rectTransform.sizeDelta = size;
      image.rectTransform.localRotation = Quaternion.identity;
      image.color = color;

      // Tracked so ClearThumbnailItem can return it to the pool.
      itemList.Add(thumbnailItem);
   }

   // 清空缩略图
   public void ClearThumbnailItem() {
      while (itemList.Count > 0) {
         // Each item goes back under its GameObject name, removed from the front until the list is
         // empty.
         GameObjectPool.Instance.ReturnToPool(itemList[0].name, itemList[0]);
         itemList.RemoveAt(0);
      }
   }
}
