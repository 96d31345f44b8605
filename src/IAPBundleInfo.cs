/*
 * Holds one bundle id and its item ids; getItems returns a copy, so callers cannot change the
 * stored list.
 */
using System.Collections.Generic;

public class IAPBundleInfo 
{
  private string id;
  private List<string> ids;

  public IAPBundleInfo(string _id)
  {
    id = _id;
    ids = new List<string>();
  }

  public void AddItem(string _id)
  {
    ids.Add(_id);
  }

  public string GetId()
  {
    return id;
  }

  public List<string> getItems()
  {
    return new List<string>(ids);
  }

}
