/*
 * Collects named string and int fields for one server request, starting with the command as field
 * cmd. It also keeps a running text of every field for logging through ToString. GetForm builds
 * the WWWForm once and caches it, so fields added after the first GetForm call never reach the
 * form.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Core;

public class ServerMessage
{
	private WWWForm						m_Form;
	private Dictionary<string, string>	m_StringFields = new Dictionary<string, string>();
	private Dictionary<string, int>		m_IntFields = new Dictionary<string, int>();
	private string						m_Command = Str.EMPTY;
	private string						m_String = Str.EMPTY;

	public string	Command { get { return m_Command; } }

	//============================================================================================ PUBLIC
	public ServerMessage(string command) {
		m_Command = command;
		AddField("cmd", command);
	}

	//============================================================================================ PUBLIC
	public void AddField(string fieldName, string value) {
		// Dictionary.Add throws ArgumentException on a repeated name of the same type, including a
		// second cmd; a string field and an int field may share a name.
		m_StringFields.Add(fieldName, value);
		m_String = Str.Build(m_String, fieldName, ":", value, ", ");
	}

	//============================================================================================ PUBLIC
	public void AddField(string fieldName, int value) {
		m_IntFields.Add(fieldName, value);
		m_String = Str.Build(m_String, fieldName, ":", value.ToString(), ", ");
	}

	//============================================================================================ PUBLIC
	public WWWForm GetForm() {
		if (m_Form == null) {
			m_Form = new WWWForm();

			//---- Create WWW Form
			foreach (KeyValuePair<string, string> pair in m_StringFields) {
				m_Form.AddField(pair.Key, pair.Value);
			}

			foreach (KeyValuePair<string, int> pair in m_IntFields) {
				m_Form.AddField(pair.Key, pair.Value);
			}
		}

		return m_Form;
	}

	//============================================================================================ PUBLIC
	public override string ToString() {
		return m_String;
	}
}
