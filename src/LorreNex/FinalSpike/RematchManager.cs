using DG.Tweening;
using UnityEngine;
using Rewired;
using UnityEngine.UI;
// import section and audio classes
using UnityEngine.Audio;

namespace LorreNex.FinalSpike
{
    // you'll need a "Rematch Manager" object in the scene to get this to work
    // this manager object will have two of these scripts child to it
    // each will handle player one and two input for rematch selection, respectively
    public class RematchManager : MonoBehaviour
    {
        public int playerID;

        int currentOption;
        public int CurrentOption
        {
            get
            {
                return currentOption;
            }
        }

        int lastOptionIndex;

        public bool isMoving = false;
        public bool isSelected = false;

        // assuming we use a vertical menu for this, probably the case
        // as we'll have rematch/main menu options
        float rawAxisValue;

        // The seconds it takes to... move cursor position
        float cursorMoveSpeed = 0.25f;

        GameObject menu;
        GameObject icon;
        Image currentMenuItem;
        Player thisPlayer;

        public void Init()
        {
            DOTween.Init();
            menu = transform.Find("MenuContainer").gameObject;
            icon = transform.Find("Pointer").gameObject;

            // additionally, set the icon color to that of the respective player
            if(playerID == 0)
            {
                thisPlayer = ReInput.players.Players[0];
                icon.GetComponent<Image>().DOColor(GameManager.Instance.P1.GetComponentInChildren<SpriteRenderer>().color, 0);
            }
            else
            {
                thisPlayer = ReInput.players.Players[1];
                icon.GetComponent<Image>().DOColor(GameManager.Instance.P2.GetComponentInChildren<SpriteRenderer>().color, 0);
            }

            lastOptionIndex = menu.transform.childCount - 1;

            currentMenuItem = menu.transform.GetChild(currentOption).GetComponent<Image>();
        }

        void Update()
        {
            if (GameManager.Instance.CurrentGameState == GameStates.GAMEEND)
            {
                rawAxisValue = thisPlayer.GetAxisRaw("UIVertical");

                // not being able to move if you selected something
                if (!isMoving && !isSelected)
                {
                    // when the stick is up
                    if (thisPlayer.GetAxisRaw("UIVertical") > 0 && currentOption - 1 >= 0)
                    {
                        MoveCursor(-1);
                    }
                    // when the stick is down
                    else if (thisPlayer.GetAxisRaw("UIVertical") < 0 && currentOption + 1 <= lastOptionIndex)
                    {
                        MoveCursor(1);
                    }
                    // check when hitting rematch (option 0) to wrap to main menu (bottom of the list)
                    else if (thisPlayer.GetAxisRaw("UIVertical") > 0 && currentOption == 0)
                    {
                        MoveCursor(lastOptionIndex);
                    }
                    // check when hitting main menu (last option on list) wrap to rematch (top of the list)
                    else if (thisPlayer.GetAxisRaw("UIVertical") < 0 && currentOption == lastOptionIndex)
                    {
                        MoveCursor(-lastOptionIndex);
                    }
                }

                // checks for option selection
                if (thisPlayer.GetButtonDown("UISubmit") && isSelected == false && isMoving == false)
                {
                    Select(currentOption);
                }

                if (thisPlayer.GetButtonDown("UICancel") && isSelected)
                {
                    Cancel();
                }
            }
        }

        public void MoveCursor(int direction)
        {
            AudioManager.instance.PlaySFX("CursorMove");
            // our direction is basically +/- 1 depending on the option we provide
            isMoving = true;
            icon.transform.DOMoveY(menu.transform.GetChild(currentOption + direction).position.y, cursorMoveSpeed).OnComplete(() => EndMove(currentOption + direction));
        }

        void EndMove(int newPosition)
        {
            currentOption = newPosition;
            currentMenuItem = menu.transform.GetChild(currentOption).GetComponent<Image>();
            isMoving = false;
        }

        void Select(int option)
        {
            AudioManager.instance.PlaySFX("CharaSelect");
            // logic for how the glow turns on when you ultimately select
            isSelected = true;
            currentMenuItem = menu.transform.GetChild(currentOption).GetComponent<Image>();
            currentMenuItem.DOColor(icon.GetComponent<Image>().color, .25f);
        }

        void Cancel()
        {
            // logic for how the glow turns off when you cancel
            isSelected = false;
            currentMenuItem = menu.transform.GetChild(currentOption).GetComponent<Image>();
            currentMenuItem.DOColor(Color.white, .25f);
        }
    }
}
