/*
 * Assembles the hub scene in code: a canvas root with HubPageController, one AppsPage and one tab
 * that shows that page. The page holds a featured cross-promotion view, a loader object and an app
 * grid inside a container that starts hidden, plus an app cell template marked as a prefab. The
 * page, the tab and the controller are then wired through Set, which writes fields by reflection.
 * GameScene registers Build for both hub scene names, so either name produces this same layout.
 */
using System.Collections.Generic;
using System.Reflection;
using AlreNor.Hub;
using AlreNor.Services;
using AlreNor.Services.MetaGame.CrossPromotion;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the hub scene as the engine would load it: the page controller, the apps page (featured
/// promotion, loader, grid in its hidden container, app cell prefab) and its tab.
/// </summary>
public static class HubScene
{
    public static void Build()
    {
        StandIn.Host.BeginScene();
        var hub = new GameObject("Canvas");
        var controller = hub.AddComponent<HubPageController>();
        var page = Child("AppsPage", hub).AddComponent<AppsPage>();

        var feature = Child("FeatureImage", page.gameObject).AddComponent<CrossPromotionMediasView>();
        feature.crossPromotionType = CROSSPROMOTION_TYPE.HUB_FEATURE;
        feature.image = Child("FeatureSprite", feature.gameObject).AddComponent<Image>();
        feature.videoContainerRawImage = Child("FeatureVideo", feature.gameObject).AddComponent<RawImage>();
        feature.gameTitle = Child("FeatureTitle", feature.gameObject).AddComponent<Text>();
        // The featured video renders into an 810×435 texture with no depth buffer.
        feature.renderTexture = new RenderTexture(810, 435, 0);
        Child("FeatureButton", feature.gameObject).AddComponent<Button>().onClick.AddListener(feature.GoToStore);

        var container = Child("AppContainer", page.gameObject);
        // The container starts inactive, and the grid sits inside it.
        container.SetActive(false);
        var list = Child("AppList", container);
        var grid = list.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(300, 340);
        grid.spacing = new Vector2(30, 40);
        // Each cell is 300×340 with spacing of 30 across and 40 down; RectOffset takes left 30,
        // right 30, top 60, bottom 30.
        grid.padding = new RectOffset(30, 30, 60, 30);

        // The cell has no parent, so it is a root object, and it is marked as a prefab to serve as
        // the page's AppIconPrefab.
        var cell = Child("AppLine", null);
        Set(cell.AddComponent<AppLineBehaviour>(), ("Icon", Child("AppIcon", cell).AddComponent<Image>()),
            ("AppName", Child("AppName", cell).AddComponent<Text>()), ("Button", cell.AddComponent<Button>()));
        StandIn.Host.MarkPrefab(cell);

        Set(page, ("Loader", Child("Loader", page.gameObject)), ("AppIconPrefab", cell.GetComponent<AppLineBehaviour>()),
            ("AppList", list.GetComponent<RectTransform>()), ("AppContainer", container), ("FeatureImage", feature));

        var tab = Child("AppsTab", hub);
        // Index 0 is the position of AppsPage in the Pages list set below.
        tab.AddComponent<Button>().onClick.AddListener(() => controller.ShowPage(0));
        var tabButton = tab.AddComponent<HUBButton>();
        Set(tabButton, ("button", tab.AddComponent<Image>()), ("icon", Child("AppsTabIcon", tab).AddComponent<Image>()),
            ("text", Child("AppsTabText", tab).AddComponent<Text>()), ("ButtonSelect", Color.white), ("ButtonUnSelect", Color.gray),
            ("IconSelect", Color.black), ("IconUnSelect", Color.white));
        Set(controller, ("Pages", new List<AbstractPage> { page }), ("Tabs", new List<HUBButton> { tabButton }));
        StandIn.Host.EndScene();
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        // Adding RectTransform before parenting turns the object's transform into a UI transform.
        child.AddComponent<RectTransform>();
        if (parent != null) child.transform.SetParent(parent.transform, false);
        return child;
    }

    // Sets serialized fields, as the engine does when it loads a scene.
    static void Set(object target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            // The name is looked up with DeclaredOnly on one type at a time, moving to the base
            // type until one declares it, so private base-class fields are found too; the field
            // must exist somewhere in the chain.
            var type = target.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null) type = type.BaseType;
            type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).SetValue(target, value);
        }
    }
}
