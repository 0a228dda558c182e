/*
 * Holds one build's record: name, local and online IDs, owner, file location and filename, votes,
 * version and status. Besides plain getters and setters, it works out ownership by comparing the
 * owner ID with ConstantObj's user ID. It also checks version compatibility and whether an online
 * ID has been assigned.
 */
using UnityEngine;

public class Build
{
	public enum	BuildStatus
	{
		LOCAL,
		ONLINE,
		ONLINE_LOCAL
	}

	private int m_id;
	private int m_onlineID;

	private int m_votes;
	private string m_name = "Build";
	private string m_ownerID = string.Empty;
	private string m_fileLocation = string.Empty;
	private string m_filename = string.Empty;
	private float m_version;
	private BuildStatus m_buildStatus;
	
	public void SetName(string	a_name){m_name = a_name;}
	public string GetName(){return m_name;}
	
	public void SetID(int	a_id){m_id = a_id;}
	public int GetID(){return m_id;}
	
	public void SetOnlineID(int	a_id)
	{
		m_onlineID = a_id;
		// Each assignment is also echoed through ConstantObj's debug print.
		ConstantObj.Instance.DebugPrint("m_onlineID: " + m_onlineID);
	}
	public int GetOnlineID(){return m_onlineID;}
	
	public void SetOwnerID(string	a_id){m_ownerID = a_id;}
	public string GetOwnerID(){return m_ownerID;}
	
	public void SetFileLocation(string	a_location){m_fileLocation = a_location;}
	public string GetFileLocation(){return m_fileLocation;}
	
	public void SetFilename(string	a_filename){m_filename = a_filename;}
	public string GetFilename(){return m_filename;}
	
	public void SetVotes(int	a_votes){m_votes = a_votes;}
	public int GetVotes(){return m_votes;}

	public void SetVersion(float	a_version){m_version = a_version;}
	public float GetVersion(){return m_version;}

	public void SetBuildStatus(BuildStatus	a_buildStatus){m_buildStatus = a_buildStatus;}

	public bool IsLocal()
	{
		if(m_buildStatus == BuildStatus.LOCAL)
		{
			return true;
		}
		return false;
	}

	public bool IsOnline()
	{
		if(m_buildStatus == BuildStatus.ONLINE)
		{
			return true;
		}
		return false;
	}

	public bool IsOnlineLocal()
	{
		if(m_buildStatus == BuildStatus.ONLINE_LOCAL)
		{
			return true;
		}
		return false;
	}

	public bool  DeviceOwnsLayout()
	{
		//only check if instance exists
		if(ConstantObj.Instance)
		{
			if(ConstantObj.Instance.GetUserID() == GetOwnerID())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBuildVersionCompatible(float a_buildVersion)
	{
		// A build counts as compatible when its own version is no newer than the given one, e.g.
		// version 1.2 passes against 1.5 or 1.2 but fails against 1.0.
		if(m_version <= a_buildVersion)
		{
			return true;
		}
		return false;
	}

	public bool HasOnlineID()
	{
		// Zero, which is the field's default, and negative values both count as having no online
		// ID.
		if(m_onlineID > 0)
		{
			return true;
		}
		return false;
	}
}
