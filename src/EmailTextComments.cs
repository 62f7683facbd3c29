using UnityEngine;
using System;
using System.Net.Mail;
using System.Threading.Tasks;

/// <summary>
/// Mails feedback text. The send runs on a background task, so the menu never waits on the mail
/// server; a failure is only logged.
/// </summary>
public class EmailTextComments : MonoBehaviour
{
    public string smtpHost = "localhost";
    public int smtpPort = 25;
    public string fromAddress = "game@gamestudio.example";
    public string toAddress = "comments@gamestudio.example";

    public void SendEmail(string _text)
    {
        string _host = smtpHost;
        int _port = smtpPort;
        string _from = fromAddress;
        string _to = toAddress;

        Task.Run(() =>
        {
            try
            {
                using (SmtpClient smtpClient = new SmtpClient(_host, _port))
                using (MailMessage mail = new MailMessage(_from, _to, "Comment", _text))
                {
                    smtpClient.Send(mail);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Email not sent: " + e.Message);
            }
        });
    }
}
