/*
 * Draws a row of joined mini buttons that behave as a single-choice group, with the chosen index
 * kept in current. Gui lays out an optional fixed-width label and then one button per option, each
 * with the width at the same index in sizes. Clicking a button makes it current, resets the hot
 * control and fires the state-changed callback. The selected button uses a pressed-looking style,
 * built on first use and rebuilt after ResetStyles.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public class BGButtonGroup
  {
    private readonly GUIContent[] options;
    private readonly int[] sizes;

    private int current;

    public int Current
    {
      get { return current; }
      set { current = value; }
    }

    private GUIStyle leftButtonToggled;

    private GUIStyle LeftButtonToggled => GetToggledStyle(ref leftButtonToggled, BGStyle.Editor_miniButtonLeft);

    private GUIStyle rightButtonToggled;

    private GUIStyle RightButtonToggled => GetToggledStyle(ref rightButtonToggled, BGStyle.Editor_miniButtonRight);

    private GUIStyle midButtonToggled;

    private GUIStyle MidButtonToggled => GetToggledStyle(ref midButtonToggled, BGStyle.Editor_miniButtonMid);


    /// <summary>
    /// Returns the cached style unless it is null or has lost its normal background. Otherwise it
    /// copies the base style and takes the normal text color and background from the active state.
    /// </summary>
    private static GUIStyle GetToggledStyle(ref GUIStyle guiStyle, GUIStyle style)
    {
      if (guiStyle != null && guiStyle.normal.background != null) return guiStyle;
      guiStyle = new GUIStyle(style) {normal = {textColor = style.active.textColor, background = style.active.background}};
      return guiStyle;
    }

    private Action stateChanged;

    private readonly GUIContent label;
    private readonly int labelWidth;

    public Action StateChanged
    {
      set { stateChanged = value; }
    }

    public BGButtonGroup(GUIContent[] options, int[] sizes, Action stateChanged)
    {
      this.options = options;
      this.sizes = sizes;
      this.stateChanged = stateChanged;
    }

    public BGButtonGroup(GUIContent label, int labelWidth, GUIContent[] options, int[] sizes, Action stateChanged = null) : this(options, sizes, stateChanged)
    {
      this.label = label;
      this.labelWidth = labelWidth;
    }

    public void ResetStyles()
    {
      leftButtonToggled = null;
      rightButtonToggled = null;
      midButtonToggled = null;
    }

    public void Gui(int currentOption = -1)
    {
      // The default of -1, or any negative value, keeps the stored selection.
      if (currentOption >= 0) current = currentOption;
      BGEditorUtility.Horizontal(() =>
      {
        if (label != null) BGEditorUtility.Label(label, GUILayout.Width(labelWidth));
        var maxI = options.Length - 1;
        for (var i = 0; i < options.Length; i++)
        {
          var option = options[i];
          GUIStyle style;
          // The first button uses the left style and the last uses the right, so a single option
          // gets the left style. sizes must have at least options.Length entries.
          if (i == 0) style = current == i ? LeftButtonToggled : BGStyle.Editor_miniButtonLeft;
          else if (i == maxI) style = current == i ? RightButtonToggled : BGStyle.Editor_miniButtonRight;
          else style = current == i ? MidButtonToggled : BGStyle.Editor_miniButtonMid;

          if (GUILayout.Button(option, style, GUILayout.Width(sizes[i])))
          {
            current = i;
            BGEditorUtility.ResetHotControl();
            // The callback runs after current has changed, so it reads the new index.
            stateChanged?.Invoke();
          }
        }
      });
    }
  }
}
