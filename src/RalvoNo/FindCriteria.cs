/*
 * Holds one search request: the text to find, which areas to look in (keys, values, data) and the
 * match mode. In RegExp mode the constructor compiles the pattern once and exposes it through
 * RegExp; otherwise RegExp is null.
 */
using System;
using System.Text.RegularExpressions;

namespace RalvoNo
{
	public class FindCriteria
	{
		public enum HowEnum
		{
			WholeWord,
			PartialWord,
			RegExp
		}

		public string What
		{
			get {return what;}
			set {what = value;}
		}

		public bool InKeys
		{
			get {return inKeys;}
			set {inKeys = value;}
		}

		public bool InValues
		{
			get {return inValues;}
			set {inValues = value;}
		}

		public bool InData
		{
			get {return inData;}
			set {inData = value;}
		}

		public HowEnum How
		{
			get {return how;}
			set {how = value;}
		}

		public Regex RegExp
		{
			get { return regexp;	}
		}

		private string	what;
		private bool	inKeys = false;
		private bool	inValues = false;
		private bool	inData = false;
		private HowEnum how;
		private Regex   regexp;

		public FindCriteria(string what, bool inKeys, bool inValues, bool inData, HowEnum how)
		{
			this.what = what;
			this.inKeys = inKeys;
			this.inValues = inValues;
			this.inData = inData;
			this.how = how;

			// An invalid pattern makes the Regex constructor throw an ArgumentException, so no
			// FindCriteria is created; FindDialog catches this and keeps the dialog open.
			if (how == HowEnum.RegExp)
				regexp = new Regex(what, RegexOptions.Compiled);
			else
				regexp = null;
		}

		private static char[] trailingSeparators = {',', ' '};

		public override string ToString()
		{
			string whatTheSearchIs = "Searching for " + what + " in ";
			if (inKeys     ) whatTheSearchIs += "keys, ";
			if (inValues   ) whatTheSearchIs += "values, ";
			if (inData     ) whatTheSearchIs += "data, ";

			// Example: what = "foo" with keys and data checked gives "Searching for foo in keys,
			// data, ". TrimEnd turns that into "Searching for foo in keys, data", and then " by
			// RegExp" is appended.
			whatTheSearchIs = whatTheSearchIs.TrimEnd(trailingSeparators);
			whatTheSearchIs += " by " + how.ToString();
			return whatTheSearchIs;
		}
	}
}
