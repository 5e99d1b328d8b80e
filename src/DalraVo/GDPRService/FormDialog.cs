/*
 * Adds a body text and a single text input to the dialog. GetData returns whatever the field
 * currently holds. Hide does not empty the field, so the text carries over between showings until
 * Clear is called.
 */
using TMPro;
using UnityEngine;

namespace DalraVo.GDPRService
{
    public class FormDialog : BaseDialog
    {

        [SerializeField] private TextMeshProUGUI content;
        [SerializeField] private TMP_InputField input;

        public void Clear()
        {

            this.input.text = string.Empty;

        }

        public string GetData()
        {

            return this.input.text;

        }

        public void SetContent(string text)
        {

            this.content.text = text;

        }

    }
}
