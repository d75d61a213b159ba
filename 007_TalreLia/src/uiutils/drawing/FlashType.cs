/*
 * Enumerates flash effects, with NONE meaning no flash.
 */
namespace TalreLia.uiutils.drawing;

public enum FlashType { NONE, RED_FLASH, BLUE_FLASH }
