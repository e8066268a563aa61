/*
 * Acts as the sell target for tank drops: PlayAnim plays a sound, shows the sale value on the t0
 * transition, clears it when the transition ends, and replaces the sell particle effect.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_TankSell : BaseComponent
	{
		private GTextField num;
		private Transition anim;
		private GGraph effectSell;
		
		public MainUI_TankSell(GObject obj):base(obj)
		{
			num = GetChild("num").asTextField;
			anim = comp.GetTransition("t0");
			effectSell = GetChild("effectSell").asGraph;
			effectSell.SetPivot(0.5f,0);
		}
		
		public void PlayAnim(ulong value,Callback callback = null)
		{
			GameCtrl.PlayShortSound("Sound_sellTank");
			// value is unsigned, so the text is always a plus sign followed by the number, such as
			// +250.
			num.text = value >=0 ? "+"+value :"";
			anim.Play(delegate() {
				num.text = "";
				if(callback!=null){
					callback();
				}
			});
			
			GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_sellTank"));
			effectObj.transform.localPosition = new UnityEngine.Vector3(0,0,1000);
			effectObj.transform.localScale = UnityEngine.Vector3.one*100;
			effectSell.displayObject.Dispose();
			effectSell.SetNativeObject(new GoWrapper(effectObj));
		}
	}
}
