/*
 * Builds the placement area from two child components, the plane grid and the tank grid, and hands
 * the sell target to the tank grid so dropping a tank on it can sell.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_Place : BaseComponent
	{
		private MainUI_PlacePlanes planes;
		public MainUI_PlaceTanks tanks{get;private set;}
		public MainUI_Place(GObject obj,MainUI_TankSell sell):base(obj)
		{
			planes = AddComp(new MainUI_PlacePlanes(GetChild("planes"))).asComponent<MainUI_PlacePlanes>();
			tanks = AddComp(new MainUI_PlaceTanks(GetChild("tanks"),sell)).asComponent<MainUI_PlaceTanks>();
		}
	}
}
