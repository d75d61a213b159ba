/*
 * Enumerates the two application types the code tells apart.
 */
namespace TalreLia.tools;

public enum AppType { CLASSIJEU, TALRELIA }
