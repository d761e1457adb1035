/*
 * Loads a tab-separated key/value text table into a dictionary and serves lookups and a matching
 * font. The language is the system language unless CTypeDef holds a non-empty test language.
 * English reads the base "Localization" file and other languages read "Localization_<lowercased
 * name>". A copy in the persistent data folder wins over the built-in resource; that copy is
 * decrypted by CUtils and parsed as JSON, and its "data" string holds the table. GetLocString
 * loads the table on first use and returns an empty string for unknown keys.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using JSON;

public class CLocalizationManager {
    private Dictionary<string, string>  m_dicLocalizations;

	public enum Language {
		english,
		korean,
		japanese,
	};

	private static CLocalizationManager g_instance = null;
	public static CLocalizationManager Instance
	{
		get
		{
			if (g_instance == null) {
				g_instance = new CLocalizationManager();
			}
			return g_instance;
		}
	}

	public void LoadLocalizationInfos() {
        string strLang = GetCurrentLanguageString().ToLower();
        // English maps to the base file, so the suffix is emptied.
        if ( GetCurrentLanguage() == Language.english ) {
            strLang = string.Empty;
        }
        LoadLocalizationInfos(strLang);
    }

    private void LoadLocalizationInfos( string strLang ) {
        if ( m_dicLocalizations == null ) {
            m_dicLocalizations = new Dictionary<string, string>();
        }
        m_dicLocalizations.Clear();

        // The base reader is replaced when a suffix is set; korean, for example, reads
        // "Localization_korean".
        StringReader clsStringReader = GetStringWithFilename( string.Format("Localization") );
        if ( strLang != null && !strLang.Equals( string.Empty ) ) {
            clsStringReader = GetStringWithFilename( string.Format("Localization_{0}", strLang) );
		}
		string strLine = clsStringReader.ReadLine();
		while ( strLine != null ) {
			// A line without a tab maps its key to an empty string. Otherwise the second column,
			// with literal "\n" turned into newlines, is the value, and later columns are ignored.
			// A repeated key makes Dictionary.Add throw.
			string[] strRef = strLine.Split( '\t' );
			if ( strRef.Length == 1 ) {
				m_dicLocalizations.Add( strRef[0], string.Empty );
			} else {
				strRef[1] = strRef[1].Replace( "\\n", "\n" );
				m_dicLocalizations.Add( strRef[0], strRef[1] );
			}
			strLine = clsStringReader.ReadLine();
		}
    }

    public string GetLocString( string strKey ) {
        if ( m_dicLocalizations == null ) {
            LoadLocalizationInfos();
        }
		if ( !m_dicLocalizations.ContainsKey( strKey ) ) {
			return string.Empty;
		}
		return m_dicLocalizations[strKey];
    }

	private StringReader GetStringWithFilename( string strFilename ) {
		// The stored copy is a JSON object whose "data" field carries the same tab-separated text
		// as the built-in resource.
		if ( File.Exists( Application.persistentDataPath + "/" + strFilename + ".txt" ) ) {
			JSONObject json = JSONObject.Parse( CUtils.Decrypt( File.ReadAllText( Application.persistentDataPath + "/" + strFilename + ".txt" ) ) );
			return new StringReader( ((JSONObject)json).GetString( "data" ));
		} else {
			TextAsset textAsset = (TextAsset)Resources.Load( "Localization/" + strFilename );
			return new StringReader( textAsset.text );
		}
	}

	public Font GetFont() {
		switch( GetCurrentLanguage() ) {
			case Language.korean :
				return (Font)Resources.Load( "Font/BMDOHYEON_ttf" );
			case Language.japanese :
				return (Font)Resources.Load( "Font/keifont" );
			default :
				return (Font)Resources.Load( "Font/ChangaOne-Regular" );
		}
	}

    public string GetCurrentLanguageString() {
		string strLanguage = Application.systemLanguage.ToString();
        // A non-empty test language replaces the system language name, such as "Korean".
        if ( !CTypeDef.Instance.m_strTestLanguage.Equals(string.Empty) ) {
            strLanguage = CTypeDef.Instance.m_strTestLanguage;
        }
        return strLanguage;
    }

	public Language GetCurrentLanguage() {
		// Matching is done in lower case, so "Korean" and "korean" both match. Every other
		// language falls back to english.
		string strLang = GetCurrentLanguageString().ToLower();
		if ( strLang.Equals( "korean" ) ) {
			return Language.korean;
		} else if ( strLang.Equals( "japanese" ) ) {
			return Language.japanese;
		}
		return Language.english;
	}
}
