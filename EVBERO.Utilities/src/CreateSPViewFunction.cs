/*
 * Runs each SQL script in the list, in order, over one shared open MySQL connection; a script that
 * fails has its message written to the console and the rest still run.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace EVBERO.Utilities
{
	public static class CreateSPViewFunction
	{
		public static void Run(string connectionString, List<string> list)
		{
			using (MySqlConnection Conn = new MySqlConnection(connectionString))
			{
				Conn.Open();
				foreach (string q in list)
				{
					try
					{
						using (MySqlCommand cmd = new MySqlCommand(q, Conn))
						{
							using (var reader = cmd.ExecuteReader())
							{

							}
						}
					}
					catch (Exception e)
					{
						Console.WriteLine(e.Message);
					}
				}

				Conn.Close();
			}
		}
	}
}
