using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base class for admin pages
/// </summary>
public abstract class AdminPage
{
    #region Constants

    private const string CLOSE_TEXT = "X";

    private const string BACK_TEXT = "Back";

    #endregion

    #region Private Variables

    private Rect FullScreenDimension;
    private Rect PageDimension;
    float ElementHeight;
    protected float ElementWidth;
    protected AdminController Controller;
    Vector2 ScrollPosition = Vector2.zero;

    #endregion

    /// <summary>
    /// Constructor for admin page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminPage (AdminController controller )
    {
        Controller = controller;
    }

    /// <summary>
    /// Display page
    /// </summary>
    public void Show()
    {
        ShowPage();
    }

    #region Abstract Methods

    /// <summary>
    /// Get page title
    /// </summary>
    /// <returns>get page title</returns>
    protected abstract string GetTitle();

    /// <summary>
    /// Display logic for specific page
    /// </summary>
    protected abstract void Draw();

    #endregion

    #region Utility Methods

    /// <summary>
    /// Display page
    /// </summary>
    protected void ShowPage()
    {
        ConfigureScreenParams();
        GUI.Box(FullScreenDimension, GetTitle());

        DrawBackAndCloseButton();

        GUILayout.BeginArea(PageDimension);
        Draw();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draw elements based on their enumerable type
    /// </summary>
    /// <param name="elements">elements</param>
    /// <param name="isScrollable">is element list scrollable</param>
    protected void DrawElements(List<List<AdminElement>> elements, bool isScrollable = false)
    {
        if (isScrollable)
        {
            ScrollPosition =  GUILayout.BeginScrollView(ScrollPosition, false, true);                        
        }


        foreach (List<AdminElement> row in elements)
        {
            GUILayout.BeginHorizontal();
            for (int i = 0; i < row.Count; i++)
            {
                AdminElement element = row[i];

                Color origGUIBackgroundCol = GUI.backgroundColor;
                if (element.BGColorOverride != null)
                {
                    GUI.backgroundColor = element.BGColorOverride.Value;
                }

                switch (element.ElementType)
                {
                    case AdminElementType.BUTTON:
                        if (element.MaxWidth > 0f)
                        {
                            if (GUILayout.Button(element.Text, GUILayout.Height(ElementHeight * element.HeightMultiplier),
                                GUILayout.Width(element.MaxWidth)))
                            {
                                GUI.skin.box.wordWrap = true;
                                element.Handler(element);
                            }
                        }
                        else
                        {
                            if (GUILayout.Button(element.Text, GUILayout.Height(ElementHeight * element.HeightMultiplier)))
                            {
                                GUI.skin.box.wordWrap = true;
                                element.Handler(element);
                            }
                        }
                        break;
                    case AdminElementType.TEXT_FIELD:
                        element.Text = GUILayout.TextField(element.Text, GUILayout.Height(ElementHeight));
                        break;
                    case AdminElementType.TEXT_AREA:
                        GUILayout.TextArea(element.Text);
                        break;
                    case AdminElementType.LABEL:
                        GUILayout.Label(element.Text);
                        break;
                }

                if (element.BGColorOverride != null)
                {
                    GUI.backgroundColor = origGUIBackgroundCol;
                }
            }
            GUILayout.EndHorizontal();
        }


        if (isScrollable)
        {
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Back and close buttons
    /// </summary>
    protected void DrawBackAndCloseButton()
    {
        GUILayout.BeginHorizontal();
        // Back and Close buttons
        if (Controller.State != AdminState.OFF && Controller.State != AdminState.HOME)
        {
            if (GUILayout.Button(BACK_TEXT, GUILayout.Height(Screen.height / 10), GUILayout.Width(Screen.height / 4)))
            {
                Controller.State = AdminState.HOME;
            }
            GUILayout.Space(Screen.width - (Screen.height / 10) - (Screen.height / 10) - (Screen.height / 4));
        }
        else
        {
            GUILayout.Space(Screen.width - (Screen.height / 10));
        }

        if (GUILayout.Button(CLOSE_TEXT, GUILayout.Height(Screen.height / 10), GUILayout.Width(Screen.height / 10)))
        {
            Controller.State = AdminState.OFF;
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Configure page display
    /// </summary>
    void ConfigureScreenParams()
    {
        FullScreenDimension = new Rect(0, 0, Screen.width, Screen.height);
        PageDimension = new Rect(Screen.width * 0.05f, Screen.height * 0.1f, Screen.width * 0.9f, Screen.height * 0.8f);
        ElementHeight = Screen.height / 8;
        ElementWidth = Screen.width / 30;
        GUI.skin.verticalScrollbar.fixedWidth = ElementWidth;
        GUI.skin.verticalScrollbarThumb.fixedWidth = ElementWidth;
    }

    #endregion
}
