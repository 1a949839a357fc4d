/*
 * Three serializable account payloads: User holds parent and child details plus location and
 * consent, UserOlder keeps the same without the parent fields, and UserBasicInfo keeps only first
 * name, email and password.
 */
using System;
[Serializable]
public class User
{
 public string parent_email;
 public string parent_phone;

 public string password;

 public string parent_date;

 public string parent_first_name;

 public string parent_last_name;

 public string parent_id_number;

 public string parent_id_type;

 public string representative_relationship;

 public string parent_gender;

 public string socioeconomic_status;

 public string child_first_name;

 public string child_last_name;
 public string child_id_number;

 public string child_date;

 public string child_email;


 public string child_id_type;

 public string child_gender;

 public string country;

 public string state;

 public string city;

 /// <summary>
 /// This is the only non-string field, so it serializes as a JSON boolean.
 /// </summary>
 public bool data_consent;
}

[Serializable]
public class UserOlder
{
 public string password;

 public string socioeconomic_status;

 public string child_first_name;

 public string child_last_name;
 public string child_id_number;

 public string child_date;

 public string child_email;


 public string child_id_type;

 public string child_gender;

 public string country;

 public string state;

 public string city;

 public bool data_consent;
    
}


[Serializable]
public class UserBasicInfo
{
 public string child_first_name;
 public string child_email;
 public string password;
}
