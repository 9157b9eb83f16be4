/*
 * Lists player templates from the player template service and lets the user load, overwrite, add
 * or delete them. Show clears the grid and requests the list. The answer arrives through
 * onListPlayerTemplatesCompleted, which rebuilds one PlayerTemplateElement per template and
 * reselects the previous choice by id. At most one element is selected, held in selectedElement,
 * and the Load, Save and Delete buttons act on it; Update enables them only while something is
 * selected. Ids in the grid stay unique because AddElement refuses an id that is already present.
 */
using System.Collections.Generic;
using landetor.Client.Services;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
  /// <summary>
  /// One grid row holding a template's id, description and level; PlayerTemplatesMenu.AddElement
  /// wires its button to select the row.
  /// </summary>
  public class PlayerTemplateElement : MonoBehaviour {
    public Text playerTemplateId;
    public Text description;
    public Text level;
    public Image background;
    public Button button;
    public Color color;
    public Color selectedColor;

    public void SetSelect(bool selected) {
      background.color = selected ? selectedColor : color;
    }
  }

  public class PlayerTemplatesMenu : IModal {
    public GameObject elementPrefab;
    public GameObject grid;
    public InputField idInputField;
    public InputField descriptionInputField;
    public Button loadButton;
    public Button saveButton;
    public Button deleteButton;

    private MenuSystems menuSystems;
    private GameServices gameServices;

    private readonly List<PlayerTemplateElement> elements = new List<PlayerTemplateElement>();
    private PlayerTemplateElement selectedElement;
    private Universe universe;
    private UserProgression userProgression;

    private VoidFunction hideCallback;

    public void Init(MenuSystems menuSystems, UserProgression userProgression, GameServices gameServices, Universe universe) {
      this.menuSystems = menuSystems;
      this.userProgression = userProgression;
      this.gameServices = gameServices;
      this.universe = universe;
      gameObject.SetActive(false);

      // The list result comes only through this event, so Refresh and Populate just send requests,
      // and the grid changes when the reply arrives.
      gameServices.playerTemplateService.onListPlayerTemplatesCompleted += OnListPlayerTemplatesCompleted;
    }

    public void Show(VoidFunction hideCallback = null) {
      this.hideCallback = hideCallback;

      menuSystems.modalManager.Show(this);

      // Old rows are removed before the new request, so rows from an earlier Show never mix with
      // the fresh list.
      ClearList();
      Populate();
    }

    private void Hide() {
      Select(null);
      UIUtils.Hide(this);

      if (hideCallback != null) {
        hideCallback();
      }
    }

    private void Populate() {
      Select(null);
      gameServices.playerTemplateService.ListPlayerTemplates();
    }

    public void Update() {
      // The element converts to bool, so all three buttons are disabled while nothing is selected.
      loadButton.interactable = selectedElement;
      saveButton.interactable = selectedElement;
      deleteButton.interactable = selectedElement;
    }

    public void OnRefresButton() {
      gameServices.playerTemplateService.ListPlayerTemplates();
    }

    public void OnBackButton() {
      Hide();
    }

    public void OnLoadButton() {
      // Loading needs both a selection and a non-empty login user id.
      if (selectedElement && !string.IsNullOrEmpty(gameServices.GetLoginUser().userId)) {
        // The local start state is reset before the template is loaded onto the login user, and
        // the game state is then synced.
        userProgression.Debug_SetStartStateLocally();
        gameServices.playerTemplateService.LoadPlayerTemplate(gameServices.GetLoginUser().userId, selectedElement.playerTemplateId.text);
        gameServices.SyncGameState();

        Hide();
      }
    }

    public void OnSaveButton() {
      if (selectedElement) {
        // Overwriting asks for confirmation first. The save runs in the popup's callback with
        // overwrite set to true, reading selectedElement at the moment it runs.
        menuSystems.MessagePopup.Show("Save: Overwrite player template: " + selectedElement.playerTemplateId.text, true
          , () => {
            gameServices.playerTemplateService.SavePlayerTemplate(gameServices.GetLoginUser().userId, selectedElement.playerTemplateId.text, selectedElement.description.text, true);
          });
      }
    }

    public void OnAddButton() {
      if (!string.IsNullOrEmpty(idInputField.text)) {
        // A new row takes the local hero's current level, not a level read back from the server.
        var element = AddElement(idInputField.text, descriptionInputField.text, userProgression.heroProgression.GetPlayerLevel());
        // AddElement returns null for an id already in the grid, so a duplicate id is neither
        // selected nor saved.
        if (element) {
          Select(element);
          // A new template is saved with overwrite set to false, unlike the Save button.
          gameServices.playerTemplateService.SavePlayerTemplate(gameServices.GetLoginUser().userId, element.playerTemplateId.text, element.description.text, false);
        }
      }
    }

    public void OnDeleteButton() {
      if (selectedElement) {
        gameServices.playerTemplateService.DeletePlayerTemplate(selectedElement.playerTemplateId.text);

        // The row is removed locally by matching id, without waiting for the service; only the
        // first match is destroyed.
        for (var index = 0; index < elements.Count; index++) {
          if (elements[index].playerTemplateId.text.Equals(selectedElement.playerTemplateId.text)) {
            Destroy(elements[index].gameObject);
            elements.RemoveAt(index);
            break;
          }
        }

        Select(null);
      }
    }

    private void ClearList() {
      for (var i = 0; i < elements.Count; i++) {
        Destroy(elements[i].gameObject);
      }

      elements.Clear();

      // Select(null) is needed because selectedElement could still point at a destroyed row.
      Select(null);
    }

    /// <summary>
    /// Deselects the previous row before storing the new one; passing null leaves nothing selected.
    /// </summary>
    private void Select(PlayerTemplateElement element) {
      if (selectedElement) {
        selectedElement.SetSelect(false);
      }

      selectedElement = element;

      if (element) {
        selectedElement.SetSelect(true);
      }
    }

    private void OnListPlayerTemplatesCompleted(PlayerTemplateService.ListPlayerTemplatesResponse listPlayerTemplatesResponse, bool error) {
      // The selected id is saved before ClearList, because ClearList clears the selection and
      // destroys the rows.
      string selectedPlayerTemplateId = null;
      if (selectedElement) {
        selectedPlayerTemplateId = selectedElement.playerTemplateId.text;
      }
      ClearList();

      // On error the grid stays empty and nothing is selected.
      if (error) {
        return;
      }

      // Add response data
      for (var i = 0; i < listPlayerTemplatesResponse.playerTemplates.Count; i++) {
        var playerTemplate = listPlayerTemplatesResponse.playerTemplates[i];
        // The level shown is derived from the template hero's experience through the level XP
        // table.
        var playerLevel = universe.playerLevelXpTable.data.GetLevel(playerTemplate.hero.experience);
        AddElement(playerTemplate.playerTemplateId, playerTemplate.description, playerLevel);
      }

      // select it
      foreach (var element in elements) {
        // The earlier selection is restored only if a row with the same id came back; if none did,
        // nothing is selected.
        if (string.Equals(element.playerTemplateId.text, selectedPlayerTemplateId)) {
          Select(element);
          break;
        }
      }
    }

    private PlayerTemplateElement AddElement(string playerTemplateId, string description, int level) {
      // The first row with a matching id blocks the add, which keeps ids unique in elements.
      foreach (var element in elements) {
        if (element.playerTemplateId.text.Equals(playerTemplateId)) {
          // already exist
          return null;
        }
      }
      var newElement = RenderUtil.InstantiatePrefab<PlayerTemplateElement>(elementPrefab, grid.transform, -1);
      newElement.playerTemplateId.text = playerTemplateId;
      newElement.description.text = description;
      newElement.level.text = "LVL " + level;
      newElement.SetSelect(false);
      // Clicking a row selects it; Select also clears the previous highlight.
      newElement.button.onClick.AddListener(() => {
        if (selectedElement) {
          selectedElement.SetSelect(false);
        }
        Select(newElement);
      });

      elements.Add(newElement);

      return newElement;
    }
  }
}
