/*
 * Fills the inn page with one row per room, handing each row the room's data and the inn.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UIStoreInnPage : UIPopulator
    {
        public void Set(Inn inn)
        {
            Populate(inn.Rooms.Length);

            for (int i = 0; i < inn.Rooms.Length; i++)
            {
                var element = ActivateClone<UIStoreInnRow>(i);

                element.Set(inn.Rooms[i].Data, inn);
            }
        }
    }
}
