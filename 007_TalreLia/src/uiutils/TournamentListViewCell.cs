using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils;

/// <summary>
/// Rows are laid out at this fixed height, so keep it at or above the real cell height; the
/// existing note explains why a taller cell misplaces item 15.
/// </summary>
public class TournamentListViewCell
{
    // Pour une raison inconnue, si la hauteur réelle de la cellule est plus importante que ITEM_HEIGHT, l'item de position 15 est toujours
    // trop haut lors de l'initialisation. Donc, il faut que la hauteur réelle soit moindre. J'ai l'impression que la hauteur du ScrollView prend
    // toute la hauteur du formulaire et donc empiète sur la zone des boutons.
    public const double ITEM_HEIGHT = 30;
}
