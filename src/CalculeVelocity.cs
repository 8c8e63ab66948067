/*
 * Estimates a download rate in kilobytes per time unit. calcule is fed the size of each received
 * chunk and groups chunks into windows lasting at least one ConvertToUnix unit. getVelocity
 * formats the rate from the last closed window.
 */
using System;
using System.Collections;

namespace Launcher_Update_L2
{
    class CalculeVelocity
    {

        private ArrayList bytesReceive = new ArrayList();
        private float velocity = 0;

        private double timeStart, timeEnd;

        public void calcule(long bytes)
        {
            if (bytesReceive.Count == 0)
            {
                timeStart = WebController.ConvertToUnix(DateTime.UtcNow);
                bytesReceive.Add(bytes);
            }
            else
            {
                // The chunk that closes a window is not counted in it; it starts the next window
                // instead. For example, 1024 + 1024 bytes over 2 units gives 1.00.
                if (WebController.ConvertToUnix(DateTime.UtcNow) - timeStart >= 1)
                {
                    timeEnd = WebController.ConvertToUnix(DateTime.UtcNow);
                    long bytesCount = 0;
                    foreach (long b in bytesReceive)
                    {
                        bytesCount += b;
                    }

                    double time = timeEnd - timeStart;
                    velocity = (float)(bytesCount / 1024.0 / time);

                    bytesReceive.Clear();
                    timeStart = WebController.ConvertToUnix(DateTime.UtcNow);
                    bytesReceive.Add(bytes);
                }
                else
                {
                    bytesReceive.Add(bytes);
                }
            }
        }

        public string getVelocity()
        {
            // Stays at the placeholder text until the first window closes.
            if (velocity > 0)
            {
                return velocity.ToString("0.00") + " Kb/s";
            }

            return "... Kb/s";
        }
    }
}
