using System;
using System.Collections.Generic;

namespace CALTADEX.Deprecated
{
    public interface IProgress
    {
        event EventHandler<GenericEventArgs<string>> TextChanged;
        event EventHandler<ProgressEventArgs> ProgressChanged;

        double Current { get; }

        int Steps { get; set; }
        
        /// <summary>		
        /// Adds child IProgress instances. Initially branches will have Steps of 0.
        /// </summary>		
        /// <returns> Array of created IProgress instances. </returns>		
        IProgress[] Branch(int numberOfBranches);

        /// <summary>		
        /// Adds child IProgress instances specifying the amount of overall progress
        /// these branches will account for.
        /// </summary>		
        /// <param name="fractions"> each fraction is what percentage of the total fractions 
        /// the new branch will account for. </param>

        IProgress[] Branch(double[] fractions);

        double PercentOfParent { get; set; }
        IList<IProgress> Branches { get; }
        bool IsBranched { get; }
        void SetText(string text);
        void Step();
        void Step(int count);
        void StepTo(int value);
        void ForceCompletion();

        bool IsCurrentStep(int step);
        void Cancel();

        void ThrowIfCancellationRequested();
    }
}
