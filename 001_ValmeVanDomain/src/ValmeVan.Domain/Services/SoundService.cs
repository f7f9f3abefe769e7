using System;
using System.Diagnostics;
using System.Media;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Звуковой сигнал окончания долгой операции (выгрузки, загрузки)
    /// </summary>
    public class SoundService
    {
        public void EndOperationSound(bool success = true)
        {
            try
            {
                if (success)
                    SystemSounds.Asterisk.Play();
                else
                    SystemSounds.Hand.Play();
            }
            catch (Exception ex)
            {
                // нет звукового устройства - операция всё равно окончена
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}
