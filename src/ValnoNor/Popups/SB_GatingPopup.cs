/*
 * Gate that asks a division question and raises an event on the right answer. CreateSum picks the
 * quotient from a fixed list and a random divisor, multiplies them for the dividend and shows "?"
 * as the answer. A digit button fills in the answer only while it still shows "?", then a
 * coroutine waits 0.8 seconds and ValidateSum compares that text with the quotient. A right answer
 * raises OnGatingSuccess. A wrong one counts a try, sets a new question and raises OnGatingFailed,
 * and the third wrong answer closes the popup instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Animation;
using ValnoNor.Utils;

namespace ValnoNor.Popups
{
	public class SB_GatingPopup : SB_BasePopup 
	{
		/// <summary>
		/// Listeners receive this popup and GATING_SUCCESS or GATING_FAILED; the popup does not
		/// close itself on success.
		/// </summary>
		public delegate void GatingSuccessDelegate (SB_BasePopup popup, string eventType);
		public event GatingSuccessDelegate OnGatingSuccess;	
		
		public delegate void GatingFailedDelegate (SB_BasePopup popup, string eventType);
		public event GatingFailedDelegate OnGatingFailed;	
		
		public const string GATING_SUCCESS = "gatingSuccess";
		public const string GATING_FAILED = "gatingFailed";
		
		private const int MIN_NUMBER = 5;
		private const int MAX_NUMBER = 20;

		/// <summary>
		/// Number of wrong answers after which the popup closes itself.
		/// </summary>
		private const int MAX_NUM_TRIES = 3;		

		private int _num1 = 0;
		private int _num2 = 0;
		private int _sum = 0;
		private int _numTries = 0;		
				
		private int _operation = 0;
		
		private SB_TextField _num1Text;
		private SB_TextField _num2Text;
		private SB_TextField _operatorText;
		private SB_TextField _equalsText;
		private SB_TextField _sumText;
		
		private SB_Button _input1;
		private SB_Button _input2;
		private SB_Button _input3;
		private SB_Button _input4;
		private SB_Button _input5;
		private SB_Button _input6;
		private SB_Button _input7;
		private SB_Button _input8;
		private SB_Button _input9;
		
		public SB_GatingPopup ()
		{
		}
		
		protected override void Start ()
		{
			// The question text fields are cached before base.Start runs; CreateSum, called from
			// Init, writes to all of them.
			_num1Text = transform.Find("panel/question/num1").GetComponent<SB_TextField>();
			_num2Text = transform.Find("panel/question/num2").GetComponent<SB_TextField>();
			_operatorText = transform.Find("panel/question/operator").GetComponent<SB_TextField>();
			_equalsText = transform.Find("panel/question/equals").GetComponent<SB_TextField>();
			_sumText = transform.Find("panel/question/sum").GetComponent<SB_TextField>();
			
			base.Start ();
		}
		
		protected override void Init ()
		{	
			base.Init ();
			
			_input1 = transform.Find("panel/input_buttons/input_1").GetComponent<SB_Button>();
			_input2 = transform.Find("panel/input_buttons/input_2").GetComponent<SB_Button>();
			_input3 = transform.Find("panel/input_buttons/input_3").GetComponent<SB_Button>();
			_input4 = transform.Find("panel/input_buttons/input_4").GetComponent<SB_Button>();
			_input5 = transform.Find("panel/input_buttons/input_5").GetComponent<SB_Button>();
			_input6 = transform.Find("panel/input_buttons/input_6").GetComponent<SB_Button>();
			_input7 = transform.Find("panel/input_buttons/input_7").GetComponent<SB_Button>();
			_input8 = transform.Find("panel/input_buttons/input_8").GetComponent<SB_Button>();
			_input9 = transform.Find("panel/input_buttons/input_9").GetComponent<SB_Button>();
				
			_input1.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","1", "id");
			_input2.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","2", "id");
			_input3.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","3", "id");
			_input4.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","4", "id");
			_input5.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","5", "id");
			_input6.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","6", "id");
			_input7.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","7", "id");
			_input8.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","8", "id");
			_input9.label = SB_Utils.GetNodeValueFromConfigXML("config/copy/gating_popup/numbers/text","9", "id");

			// Each digit label is placed at local (0,0,1) under its button.
			Vector3 offset = new Vector3(0,0,1);
			_input1.LabelGameObject.transform.localPosition = offset;
			_input2.LabelGameObject.transform.localPosition = offset;
			_input3.LabelGameObject.transform.localPosition = offset;
			_input4.LabelGameObject.transform.localPosition = offset;
			_input5.LabelGameObject.transform.localPosition = offset;
			_input6.LabelGameObject.transform.localPosition = offset;
			_input7.LabelGameObject.transform.localPosition = offset;
			_input8.LabelGameObject.transform.localPosition = offset;
			_input9.LabelGameObject.transform.localPosition = offset;

			CreateSum();
		}
		
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			base.OnBtnHandler (btn, eventType);
			
			if (eventType == SB_Button.MOUSE_UP) {
				switch (btn.name) {
					case "input_1":
						numberChosen("1");
						break;
					case "input_2":
						numberChosen("2");
						break;
					case "input_3":
						numberChosen("3");
						break;
					case "input_4":
						numberChosen("4");
						break;
					case "input_5":
						numberChosen("5");
						break;
					case "input_6":
						numberChosen("6");
						break;
					case "input_7":
						numberChosen("7");
						break;
					case "input_8":
						numberChosen("8");
						break;
					case "input_9":
						numberChosen("9");
						break;
				}
			}
		}
		
		/// <summary>
		/// Only the first digit after a question is shown is taken. The answer text stops being "?"
		/// until CreateSum resets it, so taps during the 0.8 second wait are ignored.
		/// </summary>
		protected void numberChosen(string num){
			
			if(_sumText.text != "?")
				return;
			
			_sumText.text = num;
			StartCoroutine( WaitThenValidateSum() );
		}
		
		protected IEnumerator WaitThenValidateSum(){
			yield return new WaitForSeconds( .8f );
			ValidateSum();
		}
		
		/// <summary>
		/// Quotients come from 4, 6, 7, 8 and 9 and the divisor is 2..8, so the dividend lies
		/// between 8 and 72 and always divides evenly. Every answer is a single digit that one of
		/// the buttons 1 to 9 can enter; with 7 and 3 the question reads 21 / 3 = ?.
		/// </summary>
		private void CreateSum(){		
			ArrayList numbers = new ArrayList();
			numbers.Add(4);
			numbers.Add(6);
			numbers.Add(7);
			numbers.Add(8);
			numbers.Add(9);
			
			// Random.Range(int, int) excludes its maximum, so with Count as the bound the index
			// is 0..4.
			int rando = UnityEngine.Random.Range(0, numbers.Count);
			_sum = (int)numbers[rando];
			_num2 = UnityEngine.Random.Range(2, 9);
			_num1 = _num2 * _sum;
			
			print(_num1 + " / " 
			      + _num2 + " = " 
			      + _sum);
			
			_operatorText.text = "/";
			_operatorText.text = "/";

			_num1Text.text = _num1.ToString();
			_num2Text.text = _num2.ToString();
			_equalsText.text = "=";
			_sumText.text = "?";
		}
		
		/// <summary>
		/// The answer is checked by comparing text, so the digit shown must equal _sum.ToString().
		/// On the third miss the popup closes with OPTION_CLOSE and OnGatingFailed is not raised.
		/// Earlier misses get a fresh question before the event fires, so listeners see the new
		/// question already set.
		/// </summary>
		private void ValidateSum(){
			if(_sumText.text == _sum.ToString()){
				if(OnGatingSuccess != null)
					OnGatingSuccess(this, GATING_SUCCESS);
			}else{
				_numTries ++;
				
				if(_numTries >= MAX_NUM_TRIES){
					OptionChosen (OPTION_CLOSE);
					PlayOutro("Outro");
					return;
				}
				
				CreateSum();
				
				if(OnGatingFailed != null)
					OnGatingFailed(this, GATING_FAILED);
			}
		}
		
		/// <summary>
		/// The events are cleared after the base teardown, so the destroyed popup keeps no
		/// references to its listeners.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			
			OnGatingSuccess = null;
			OnGatingFailed = null;
			
			_num1Text = null;
			_num2Text = null;
			_operatorText = null;
			_equalsText = null;
			_sumText = null;
			
			_input1 = null;
			_input2 = null;
			_input3 = null;
			_input4 = null;
			_input5 = null;
			_input6 = null;
			_input7 = null;
			_input8 = null;
			_input9 = null;
		}
	}
}
