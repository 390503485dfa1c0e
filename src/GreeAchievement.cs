/*
 * Declares a widget-corner enum and static methods for showing and hiding a widget, opening
 * dashboards, and logging in or out; every method body is empty, so calls do nothing.
 */
using UnityEngine;

public class GreeAchievement : MonoBehaviour {
   public enum WidgetPosition {
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
        TOP_LEFT,
        TOP_RIGHT
    }

    public static void showWidget(WidgetPosition position, bool hasCaptureButton, bool isExpandable) {
    }
    
    public static void hideWidget() {
    }
    
    public static void openTopDashboard() {
    }
    
    public static void openAchievementDashboard() {
    }
    
    public static void openLeaderboardDashboard(int world, int index) {
    }
    
    public static void logout() {
    }
    
    public static void login() {
    }
}
